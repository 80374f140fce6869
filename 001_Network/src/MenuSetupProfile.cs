/*
 * Shows the profile step after sign-up. Instantiate detaches every view and attaches this one in
 * the TopLeft slot, and OnAttachView builds the form. m_Nick starts from the account's nick and
 * follows each edit of the text field. Every change re-checks Utility.CheckNick to switch the
 * Continue button's Condition. OnContinue goes straight to MenuMain when the nick is unchanged.
 * Otherwise it sends SetNick behind a processing overlay that each of the three callbacks removes.
 */
using System;
using UnityEngine;
using Network.Packets;

/// <summary>
/// The screen after an e-mail sign-up (MenuRegister): the new player picks the nick the tables
/// show (SETNICK) and may choose an avatar (UIDialogAvatar); Continue, or Skip, opens the lobby.
/// It replaces every attached view.
/// </summary>
[AddComponentMenu("Scripts/Menu/Setup Profile")]
public class MenuSetupProfile : MultiviewNode
{
	#region Fields

	/// <summary>
	/// Mirror of the nick field's text. It starts empty so UpdateCondition has a value before the
	/// form exists.
	/// </summary>
	private string m_Nick = string.Empty;
	private UIButton m_ContinueButton;
	private UIText m_ErrorText;

	#endregion

	#region Static

	public static MenuSetupProfile Instantiate()
	{
		return MenuUtils.DetachAllAndAttachNew<MenuSetupProfile>(MultiviewSlot.TopLeft);
	}

	#endregion

	#region UINode

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		base.OnAttachView(_Slot, _Group);

		Create(UICamera.viewPort);
		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);

		PlayerInfo player = Account.instance.Info;
		// A missing account info or nick leaves the field empty.
		m_Nick = player != null && player.Nick != null ? player.Nick : string.Empty;
		// The form is a 480-wide column that starts 242 left of the screen's centre.
		float left = RectInLCS.width * 0.5f - 242f;

		UIText.Create(this, "title", new Rect(0f, 12f, RectInLCS.width, 80f), Language.Get("SETUP_PROFILE_TITLE"), UIRender.GetStyle("menu_login_title"));
		m_ErrorText = UIText.Create(this, "error", new Rect(left, 170f, 480f, 45f), string.Empty, UIRender.GetStyle("menu_login_error"));

		UITextField nickField = UITextField.Create(this, "nick", new Rect(left, 225f, 480f, 53f), m_Nick, Language.Get("SETUP_PROFILE_NICK"), UIRender.GetStyle("textfield_email"), 255, true, UIKeyboardType.Text, true);
		// Each keystroke stores the text and re-validates it, so Continue tracks the field live.
		nickField.TextChanged += (string _Text) => { m_Nick = _Text; UpdateCondition(); };

		UIButton.Create(this, "button_avatar", new Rect(left, 290f, 480f, 51f), true, false, false, Language.Get("SETUP_PROFILE_AVATAR"),
			UIContentButton.ButtonType.Neutral.ToStyle(), () => UIDialogAvatar.Instantiate());
		UIButton.Create(this, "button_skip", new Rect(left, 360f, 235f, 51f), true, false, false, Language.Get("GENERAL_SKIP"),
			UIContentButton.ButtonType.Neutral.ToStyle(), MenuMain.Instantiate);
		m_ContinueButton = UIButton.Create(this, "button_continue", new Rect(left + 245f, 360f, 235f, 51f), true, false, false, Language.Get("GENERAL_CONTINUE"),
			UIContentButton.ButtonType.Positive.ToStyle(), OnContinue);
		// Sets the first state: a prefilled nick that fails CheckNick leaves Continue off.
		UpdateCondition();
	}

	#endregion

	#region Private

	private void UpdateCondition()
	{
		// The nick field is created before m_ContinueButton is assigned, so a TextChanged raised
		// in between finds no button.
		if (m_ContinueButton.IsNotNULL())
			m_ContinueButton.Condition = Utility.CheckNick(m_Nick);
	}

	/// <summary>Sends the nick; the lobby opens when the server takes it, else its error shows.</summary>
	private void OnContinue()
	{
		PlayerInfo player = Account.instance.Info;
		// An unchanged nick skips the server round trip.
		if (player != null && m_Nick == player.Nick)
		{
			MenuMain.Instantiate();
			return;
		}

		UIProcessing.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
		GameClient.instance.Send(new SetNick(m_Nick,
			(string _Nick) =>
			{
				UIProcessing.DestroyInstance();
				if (Account.instance.Info != null)
					Account.instance.Info.Nick = _Nick;
				MenuMain.Instantiate();
			},
			(string _Error) =>
			{
				UIProcessing.DestroyInstance();
				if (m_ErrorText.IsNotNULL())
					m_ErrorText.Text = Language.Get("LOGIN_ERROR_BAD_NICK");
			},
			() => UIProcessing.DestroyInstance()));
	}

	#endregion
}
