using UnityEngine;

/// <summary>
/// The blackjack lobby's "create a private table" card: one button that runs the controller's
/// CreatePrivateTable.
/// </summary>
public class UIBlackjackPrivateView : UIBasePrivateView
{
	private UIButton m_Button;

	public static UIBlackjackPrivateView Create(UINode _List, string _ID, System.Action _Action)
	{
		UIBlackjackPrivateView view = UITools.CreateObject<UIBlackjackPrivateView>(_List, _ID);
		view.Create(_Action);
		return view;
	}

	private void Create(System.Action _Action)
	{
		UIStyle style = UIRender.GetStyle("lobby_table_new_blackjack");
		float h = AppConfig.IS_HD ? 73f : 92f;
		float w = (style.SpriteSize.height > 0f) ? h * style.SpriteSize.width / style.SpriteSize.height : h * 3f;
		base.Create(new Rect(0f, 0f, w, h));
		m_Button = UIButton.Create(this, "private_table", RectInLCS, Language.Get("LOBBY_CREATE_PRIVATE_TABLE", false, "Private table"), style, _Action, UIButtonHoverModificator.DarkeningEffect);
	}
}
