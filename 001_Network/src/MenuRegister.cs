/*
 * Runs the account registration screen, which also signs in to the new account. Instantiate logs
 * out, drops any live connection and attaches the view. Typing in the three fields updates the
 * stored values and enables or disables the register button. Pressing it connects to the server.
 * The shared connection events then drive the rest: m_State picks whether a successful connection
 * sends CreateProfile and then Login, or resends queued requests. Any failure or cancel resets the
 * state to Register and disconnects.
 */
using System;
using UnityEngine;

using Network;
using Network.Packets;

[AddComponentMenu("Scripts/Menu/Register")]
public class MenuRegister : MultiviewNode
{
    public static void Instantiate()
    {
        // Clears the session and disconnects before the screen appears, so the connection-success
        // handler starts from a fresh connection opened by OnRegister.
        Account.instance.DoLogout();
        Account.instance.Status = AccountStatus.Disconnect;

        if (GameClient.instance.IsConnected)
            GameClient.instance.Disconnect(false, false);

        MenuUtils.DetachAllAndAttachNew<MenuRegister>(MultiviewSlot.TopLeft);
    }

    public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.Input; } }
    Rect EssentialRect { get { return new Rect(0f, 225f, RectInLCS.width, 300f); } }

    protected override void DoAwake()
    {
        base.DoAwake();

        Create(UICamera.viewPort);

        EventSink.ConnectionSuccess += this.EventSink_ConnectionSuccess;
        EventSink.ConnectionFailed += this.EventSink_ConnectionFailed;
        // A server drop is handled like a failed connect, so it either shows an error or schedules
        // a reconnect, depending on m_State.
        EventSink.DisconnectedFromServer += this.EventSink_ConnectionFailed;

        m_Skin = (UISkin)Resources.Load("Skins/Login", typeof(UISkin));

        if (m_Skin == null)
            Print.LogError("Cant load skin for register");

        if (m_Skin != null)
            UIRender.ValidateSkin(m_Skin);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        EventSink.ConnectionSuccess -= this.EventSink_ConnectionSuccess;
        EventSink.ConnectionFailed -= this.EventSink_ConnectionFailed;
        EventSink.DisconnectedFromServer -= this.EventSink_ConnectionFailed;

        m_MoveGroup = null;
        m_ErrorGroup = null;
        m_RegisterButton = null;
        m_ErrorText = null;
        m_Skin = null;

        // Runs after the skin reference is cleared above, so the Login skin can be freed.
        Resources.UnloadUnusedAssets();
    }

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

        // BACKGROUND
        UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);

        m_MoveGroup = UINode.Create(this, "move_group", RectInLCS);
        
        Rect titleRect = new Rect(0f, 12f, RectInLCS.width, 80f);
        UIText.Create(m_MoveGroup, "title", titleRect, Language.Get("LOGIN_REGISTER_TITLE"), m_Skin.GetStyle("menu_login_title"));
        
        // All field and button x positions are offsets from the horizontal centre (RectInLCS.width
        // * 0.5f), which keeps the form centred at any width.
        UIImage.Create(m_MoveGroup, "fields_image", new Rect(RectInLCS.width * 0.5f - 242f, 225f, 481f, 156f), (UIStyle)m_Skin.GetStyle("textfield_three_lines"));

        Rect loginRect = new Rect(RectInLCS.width * 0.5f - 242f, 225f, 480f, 53f);
        m_LoginField = UITextField.Create(m_MoveGroup, "login", loginRect, m_Login, Language.Get("LOGIN_EMAIL"), UIRender.GetStyle("textfield_email"), 255, true, UIKeyboardType.Email, true);
        // Each field copies its text into a member string, so values survive a re-attach and are
        // passed back into Create as initial text.
        m_LoginField.TextChanged += (string _Text) => { m_Login = _Text; UpdateRegisterCondition(); };
        
        Rect passRect = new Rect(RectInLCS.width * 0.5f - 242f, 280f, 480f, 53f);
        m_PassField = UIPassField.Create(m_MoveGroup, "password", passRect, m_Password, Language.Get("LOGIN_PASSWORD"), UIRender.GetStyle("textfield_password"), 255, true, UIKeyboardType.Password);
        m_PassField.TextChanged += (string _Text) => { m_Password = _Text; UpdateRegisterCondition(); };
        
        Rect confirmRect = new Rect(RectInLCS.width * 0.5f - 242f, 328f, 480f, 53f);
        m_ConfirmField = UIPassField.Create(m_MoveGroup, "confirm", confirmRect, m_Confirm, Language.Get("LOGIN_CONFIRM_PASSWORD"), UIRender.GetStyle("textfield_password"), 255, true, UIKeyboardType.Password);
        m_ConfirmField.TextChanged += (string _Text) => { m_Confirm = _Text; UpdateRegisterCondition(); };

        // Tab-style switching cycles login, password, confirm and back to login.
        m_LoginField.ControlSwitchRequested += m_PassField.StartEditing;
        m_PassField.ControlSwitchRequested += m_ConfirmField.StartEditing;
        m_ConfirmField.ControlSwitchRequested += m_LoginField.StartEditing;

        m_LoginField.EditingEndedChangesConfirmed += (x) => { m_PassField.StartEditing(); };
        m_PassField.EditingEndedChangesConfirmed += (x) => { m_ConfirmField.StartEditing(); };
        // Confirming the last field submits only when the button is enabled, so Enter cannot
        // bypass the validity check.
        m_ConfirmField.EditingEndedChangesConfirmed += (x) => { if (m_RegisterButton.Condition) m_RegisterButton.Action();};

        m_LoginField.BecomeFocusController(m_MoveGroup.UniqueID);
        m_PassField.BecomeFocusController(m_MoveGroup.UniqueID);
        m_ConfirmField.BecomeFocusController(m_MoveGroup.UniqueID);

        m_LoginField.KeyboardRectChanged += OnKeyboardRectChanged;
        m_PassField.KeyboardRectChanged += OnKeyboardRectChanged;
        m_ConfirmField.KeyboardRectChanged += OnKeyboardRectChanged;

        // The back button starts at width/2 - 238 and ends at width/2 - 10, which leaves a 20-unit
        // gap before the register button at width/2 + 10.
        UIButton.Create(m_MoveGroup, "button_back", new Rect(RectInLCS.width * 0.5f - 260f + 12f - 5f + 15f, 401f, 228f, 51f), true, false, false, Language.Get("GENERAL_BACK"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Neutral), () => { MenuLogin.Instantiate(false, false); });
        
        Rect regRect = new Rect(RectInLCS.width * 0.5f - 5f + 15f, 401f, 228f, 51f);
        m_RegisterButton = UIButton.Create(m_MoveGroup, "button_register", regRect, true, false, false, Language.Get("LOGIN_CREATE_ACCOUNT_BUTTON"), ExtensionButtonType.ToStyle(UIContentButton.ButtonType.Positive), OnRegister);

        Rect errorRect = new Rect(RectInLCS.width * 0.5f - 473f, 247f, 227f, 142f);
        m_ErrorGroup = UINode.Create(m_MoveGroup, "error_group", errorRect);

        UIStyle errorIcon = m_Skin.GetStyle("error_icon");
        UIImage.Create(m_ErrorGroup, "error_icon", new Rect(0f, 0f, 227f, errorIcon.SpriteSize.height), errorIcon);
        // The label takes the group height left under the icon, so icon and label together fill
        // the 142-unit error group.
        m_ErrorText = UIText.Create(m_ErrorGroup, "error_label", new Rect(0f, errorIcon.SpriteSize.height, 227f, 142f - errorIcon.SpriteSize.height), string.Empty, m_Skin.GetStyle("error_label"));

        // Sets the button state from any values kept from an earlier attach, and starts with the
        // error group hidden.
        UpdateRegisterCondition();
        UpdateErrorMessage(string.Empty);
    }

    public override void OnDetachView()
    {
        base.OnDetachView();

        Remove(0f);
    }

    private enum State
    {
        Register,
        Login
    }

    /// <summary>
    /// Starts as Register, the enum's default value. It becomes Login only after CreateProfile
    /// succeeds, and ConnectOrRegisterCancelled sets it back.
    /// </summary>
    State m_State;

    UINode m_MoveGroup;
    UINode m_ErrorGroup;
    UIButton m_RegisterButton;
    UIText m_ErrorText;
    UISkin m_Skin;

    UITextField m_LoginField;
    UIPassField m_PassField;
    UIPassField m_ConfirmField;

    string m_Login    = string.Empty;
    string m_Password = string.Empty;
    string m_Confirm  = string.Empty;

    private void EventSink_ConnectionSuccess()
    {
        if (m_State == State.Register)
        {
            // The profile is created with a guest user name. Its success callback then sends Login
            // with the same credentials over the same connection.
            GameClient.instance.Send(new CreateProfile(m_Login, m_Password, Utility.GetGuestUserName(), () =>
            {
                Account.instance.Login = m_Login;
                // Switching to Login state here means a later drop or failed reconnect retries the
                // connection instead of showing a registration error.
                Account.instance.SetAuthData(string.Empty, AccountType.Roulette);
                m_State = State.Login;

                GameClient.instance.Send(new Login(m_Login, m_Password, LoginSuccess, ConnectOrRegisterFailed, ConnectOrRegisterCancelled));
            },
            ConnectOrRegisterFailed, () => { UIProcessing.DestroyInstance(); }));
        }
        else if (m_State == State.Login)
        {
            // In Login state a reconnect replays pending requests, such as the Login packet,
            // instead of creating the profile again.
            GameClient.instance.ResendRequests();
        }
    }

    private void EventSink_ConnectionFailed()
    {
        if (m_State == State.Register)
        {
            ConnectOrRegisterFailed(Language.Get("ERROR_CANT_CONNECT_TO_SERVER"));
        }
        else if (m_State == State.Login)
        {
            // Retries the connection by name after 2 seconds. The loop ends only when a success or
            // failure callback changes the outcome.
            GameClient.instance.Invoke("Connect", 2f);
        }
    }

    private void UpdateRegisterCondition()
    {
        // Needs all three fields non-empty and a valid email. Password equality is checked later,
        // in OnRegister.
        bool valid = !string.IsNullOrEmpty(m_Login) && !string.IsNullOrEmpty(m_Password)
                      && !string.IsNullOrEmpty(m_Confirm) && Utility.IsEmailAddressValid(m_Login);

        // Skips when the register button does not exist.
        if (ExtensionUINode.IsNotNULL(m_RegisterButton))
        {
            m_RegisterButton.Condition = valid;
            // A disabled button is drawn at 70% alpha.
            m_RegisterButton.Color = valid ? Color.white : new Color(1f, 1f, 1f, 0.7f);
        }
    }

    private void UpdateErrorMessage(string _Error)
    {
        if (!string.IsNullOrEmpty(_Error))
        {
            m_ErrorGroup.gameObject.SetActive(true);
            m_ErrorText.Text = _Error;
        }
        else
        {
            m_ErrorGroup.gameObject.SetActive(false);
        }
    }

    private void OnRegister()
    {
        // A mismatch shows the error and never opens a connection.
        if (m_Password != m_Confirm)
        {
            UpdateErrorMessage(Language.Get("ERROR_PASSWORDS_MUST_BE_SAME"));
            return;
        }

        UIProcessing.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
        GameClient.instance.Connect(true);
    }

    private void LoginSuccess(Network.Packets.Login.ResponseArgs _Response)
    {
        // A response value of 3 moves the client to another server and returns without closing the
        // processing overlay.
        if (_Response.Value == 3)
        {
            GameClient.instance.ChangeServer(_Response.ServerID, false, true);
            return;
        }

        UIProcessing.DestroyInstance();

        Account.instance.DoLogin(_Response);
        MenuSetupProfile.Instantiate();
    }

    private void ConnectOrRegisterFailed(string _Error)
    {
        // Runs the cancel cleanup first, so the error text stays on screen after the state reset,
        // disconnect and request clearing.
        ConnectOrRegisterCancelled();
        UpdateErrorMessage(_Error);
    }

    private void ConnectOrRegisterCancelled()
    {
        Print.Log("[MenuRegister] Connect or register cancelled");
        m_State = State.Register;
        UIProcessing.DestroyInstance();

        GameClient.instance.Disconnect(false, false);
        GameClient.instance.ClearRequests();
    }

    private void OnKeyboardRectChanged(Rect _rect)
    {
        if (ExtensionUINode.IsNotNULL(m_MoveGroup))
            m_MoveGroup.Offset = new Vector2(m_MoveGroup.Offset.x, Mathf.Clamp(_rect.y - EssentialRect.yMax, -EssentialRect.y, 0f));
    }
}
