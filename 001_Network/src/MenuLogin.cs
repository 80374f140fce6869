using Promises;
using System;
using UnityEngine;

/// <summary>
/// The login screen: e-mail and password (LoginManager.PokerLogin), play as a guest
/// (LoginManager.GuestLogin), sign up (MenuRegister) and a forgotten password
/// (UIDialogResetPassword). It replaces every attached view; a login that succeeds opens the lobby
/// (LoginManager.LoginConnect has already run Account.DoLogin), one that fails shows its error.
/// </summary>
[AddComponentMenu("Scripts/Menu/Login")]
public class MenuLogin : MultiviewNode
{
	#region Fields

	private string m_Login = string.Empty;
	private string m_Password = string.Empty;
	private UINode m_MoveGroup;
	private UIButton m_LoginButton;
	private UIText m_ErrorText;

	#endregion

	#region Static

	/// <summary>
	/// Opens the login screen. With _Logout the account is logged out and disconnected first; with
	/// _AutoLogin the stored token (else a guest) is tried at once.
	/// </summary>
	public static MenuLogin Instantiate(bool _Logout, bool _AutoLogin)
	{
		if (_Logout)
		{
			Account.instance.DoLogout();
			Account.instance.Status = AccountStatus.Disconnect;
			if (GameClient.instance.IsConnected)
				GameClient.instance.Disconnect(false, false);
		}

		// The login screen stands alone, as at the first start: the lobby's menu bar goes.
		UIMenuBarHD.DestroyInstance();
		MenuLogin menu = MenuUtils.DetachAllAndAttachNew<MenuLogin>(MultiviewSlot.TopLeft);
		if (_AutoLogin)
			menu.Run(LoginManager.Instance.AutoLogin());
		return menu;
	}

	#endregion

	#region UINode

	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.Input; } }

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);

		if (_Event.Type == UIEventType.Input && _Event.KeyCode == KeyCode.Escape)
		{
			MenuUtils.TryExitFromApp();
			UseEvent(_Event);
		}
	}

	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		base.OnAttachView(_Slot, _Group);

		Create(UICamera.viewPort);
		UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);

		m_MoveGroup = UINode.Create(this, "move_group", RectInLCS);
		float left = RectInLCS.width * 0.5f - 242f;

		UIText.Create(m_MoveGroup, "title", new Rect(0f, 12f, RectInLCS.width, 80f), Language.Get("LOGIN_TITLE"), UIRender.GetStyle("menu_login_title"));

		// The field shows the stored e-mail that a login sends.
		if (Account.instance.Login != null)
			m_Login = Account.instance.Login;

		UITextField loginField = UITextField.Create(m_MoveGroup, "login", new Rect(left, 225f, 480f, 53f), m_Login, Language.Get("LOGIN_EMAIL"), UIRender.GetStyle("textfield_email"), 255, true, UIKeyboardType.Email, true);
		loginField.TextChanged += (string _Text) => { m_Login = _Text; UpdateLoginCondition(); };

		UIPassField passField = UIPassField.Create(m_MoveGroup, "password", new Rect(left, 280f, 480f, 53f), m_Password, Language.Get("LOGIN_PASSWORD"), UIRender.GetStyle("textfield_password"), 255, true, UIKeyboardType.Password);
		passField.TextChanged += (string _Text) => { m_Password = _Text; UpdateLoginCondition(); };

		loginField.EditingEndedChangesConfirmed += (x) => { passField.StartEditing(); };
		// Confirming the password logs in only when the button's condition holds.
		passField.EditingEndedChangesConfirmed += (x) => { if (m_LoginButton.Condition) m_LoginButton.Action(); };

		m_LoginButton = UIButton.Create(m_MoveGroup, "button_login", new Rect(left, 350f, 480f, 51f), false, false, false, Language.Get("LOGIN_LOGIN_BUTTON"),
			UIContentButton.ButtonType.Positive.ToStyle(), OnLogin);
		UIButton.Create(m_MoveGroup, "button_guest", new Rect(left, 410f, 235f, 51f), true, false, false, Language.Get("LOGIN_GUEST_BUTTON"),
			UIContentButton.ButtonType.Neutral.ToStyle(), () => Run(LoginManager.Instance.GuestLogin()));
		UIButton.Create(m_MoveGroup, "button_register", new Rect(left + 245f, 410f, 235f, 51f), true, false, false, Language.Get("LOGIN_REGISTER_BUTTON"),
			UIContentButton.ButtonType.Neutral.ToStyle(), MenuRegister.Instantiate);
		UIButton.Create(m_MoveGroup, "button_forgot", new Rect(left, 470f, 480f, 40f), Language.Get("LOGIN_FORGOT_PASSWORD"),
			UIRender.GetStyle("menu_login_link"), () => UIDialogResetPassword.Instantiate());

		m_ErrorText = UIText.Create(m_MoveGroup, "error", new Rect(left, 170f, 480f, 45f), string.Empty, UIRender.GetStyle("menu_login_error"));
		UpdateLoginCondition();
	}

	#endregion

	#region Private

	private void UpdateLoginCondition()
	{
		if (m_LoginButton.IsNotNULL())
			m_LoginButton.Condition = !string.IsNullOrEmpty(m_Login) && !string.IsNullOrEmpty(m_Password);
	}

	private void OnLogin()
	{
		Run(LoginManager.Instance.PokerLogin(m_Login, m_Password));
	}

	/// <summary>Shows the processing overlay while the login runs; the lobby opens on success.</summary>
	private void Run(Promise<Network.Packets.Login.ResponseArgs> _Login)
	{
		ShowError(string.Empty);
		UIProcessing.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
		((Promise)_Login).OnSuccess(() =>
		{
			UIProcessing.DestroyInstance();
			MenuMain.Instantiate();
		});
		_Login.OnFail((string _Error) =>
		{
			UIProcessing.DestroyInstance();
			ShowError(_Error);
		});
	}

	private void ShowError(string _Error)
	{
		if (m_ErrorText.IsNotNULL())
			m_ErrorText.Text = _Error ?? string.Empty;
	}

	#endregion
}
