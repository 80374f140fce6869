using UnityEngine;
using Network.Packets;

/// <summary>
/// The status line of a player's profile, in its bubble: the player's own status can be edited
/// (SETSTATUS; a refusal puts the old one back), another player's is only shown. The text takes
/// the font size the profile asks for.
/// </summary>
[UIPool.PoolType]
public class UIPlayerStatus : UIPlayerTextField
{
	#region Constants

	/// <summary>The longest status.</summary>
	public const int STATUS_MAX_LENGTH = 100;

	#endregion

	#region Fields

	private UIStyle m_Style;

	#endregion

	#region Create

	public static UIPlayerStatus Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, float _FontSize, bool _CanEdit = true)
	{
		UIPlayerStatus result = UITools.CreateObject<UIPlayerStatus>(_Group, _ID);
		result.Create(_Rect, _Player, _FontSize, _CanEdit);
		return result;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, float _FontSize, bool _CanEdit)
	{
		m_Style = new UIStyle(UIRender.GetStyle("profile_status_text"));
		m_Style.FontSize = Mathf.RoundToInt(_FontSize);
		Create(_Rect, _Player, _CanEdit);
		UpdateAlpha();
	}

	#endregion

	#region UIPlayerTextField

	protected override string Text
	{
		get { return Player != null && Player.Status != null ? Player.Status : string.Empty; }
	}

	protected override string Placeholder
	{
		get { return Language.Get("ENTER_STATUS"); }
	}

	protected override int MaxLength
	{
		get { return STATUS_MAX_LENGTH; }
	}

	protected override UIStyle TextStyle
	{
		get { return m_Style; }
	}

	protected override void TextChanged(string _Text)
	{
		LabelAlpha = string.IsNullOrEmpty(_Text) ? 0.5f : 1.0f;
		base.TextChanged(_Text);
	}

	protected override void EditingStarted()
	{
		StatisticManager.LogUIButtonClick("edit_status");
		base.EditingStarted();
	}

	protected override void EditingReverted(string _Text)
	{
		LabelText = Text;
		UpdateAlpha();
		base.EditingReverted(Text);
	}

	/// <summary>The new status shows at once; the old one comes back if the server refuses it.</summary>
	protected override void EditingConfirmed(string _Text)
	{
		string text = (_Text ?? string.Empty).Trim();
		if (Player == null || text == Text)
		{
			LabelText = Text;
			UpdateAlpha();
			base.EditingConfirmed(_Text);
			return;
		}

		string backup = Text;
		Player.Status = LabelText = text;
		UpdateAlpha();
		base.EditingConfirmed(text);

		GameClient.instance.Send(new SetStatus(text,
			delegate(string _Status)
			{
				if (this.IsNULL())
					return;
				if (Player != null && _Status != null)
					Player.Status = LabelText = _Status;
				UpdateAlpha();
			},
			delegate(string _Message)
			{
				if (this.IsNULL())
					return;
				if (Player != null)
					LabelText = Player.Status = backup;
				UpdateAlpha();
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), _Message ?? string.Empty);
			},
			delegate()
			{
				if (this.IsNULL())
					return;
				if (Player != null)
					LabelText = Player.Status = backup;
				UpdateAlpha();
			}));
	}

	#endregion

	#region Private

	private void UpdateAlpha()
	{
		LabelAlpha = string.IsNullOrEmpty(Text) ? 0.5f : 1.0f;
	}

	#endregion
}
