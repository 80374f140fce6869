using UnityEngine;

/// <summary>
/// Base of the "create a private table" card that a lobby controller puts beside its table list
/// (UILobbyController.CreatePrivateTableView): a node made under the list's draggable. When
/// LinkToList is true the list places it in front of the first table card and scrolls it with the
/// cards; otherwise it stays fixed at the left edge of the list.
/// </summary>
public abstract class UIBasePrivateView : UINode
{
	/// <summary>True when the card scrolls with the table cards.</summary>
	public virtual bool LinkToList { get { return true; } }

	/// <summary>
	/// Makes the card one button of the style, the lobby's card height high and as wide as the style's
	/// aspect gives (three heights without art), that runs _Action.
	/// </summary>
	protected void Create(string _Style, System.Action _Action)
	{
		UIStyle style = UIRender.GetStyle(_Style);
		float h = AppConfig.IS_HD ? 73f : 92f;
		float w = (style.SpriteSize.height > 0f) ? h * style.SpriteSize.width / style.SpriteSize.height : h * 3f;
		base.Create(new Rect(0f, 0f, w, h));
		UIButton.Create(this, "private_table", RectInLCS, Language.Get("LOBBY_CREATE_PRIVATE_TABLE", false, "Private table"), style, _Action, UIButtonHoverModificator.DarkeningEffect);
	}

	protected override void DoEnable()
	{
		base.DoEnable();
	}
}
