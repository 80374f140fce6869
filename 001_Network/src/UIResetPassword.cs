/*
 * Builds the password-reset panel: a title, a message, an email field, and a reset button that is
 * enabled only while the field holds a valid address. Pressing the button shows the processing
 * overlay, sends a GET request with the email, and closes the panel straight away. The response
 * callback removes the overlay and shows a dialog chosen from the reply's code or message. An
 * optional keyboard-rect callback is hooked to the field in Create and unhooked in DoDestroy.
 */
using System;
using UnityEngine;
using LitJson;

public class UIResetPassword : UINode
{
    private UIButton m_ResetButton;
    private UITextField m_EmailTextField;

    /// <summary>
    /// Stored so that DoDestroy can unsubscribe the same delegate that Create attached.
    /// </summary>
    private Action<Rect> m_OnChangeKeyboardRect;

    public static String ID
    {
        get
        {
            return "UIContentResetPassword";
        }
    }

    public static UIResetPassword Create(UINode _Group, String _ID, Rect _Rect, Action _Close, Action<Rect> _OnChangeKeyboardRect = null)
    {
        var _Instantiated = UITools.CreateObject<UIResetPassword>(_Group, _ID);

        _Instantiated.Create(_Rect, _Close, _OnChangeKeyboardRect);

        return _Instantiated;
    }

    public Rect TextFieldRect
    {
        get
        {
            return m_EmailTextField.Rect;
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        if(m_OnChangeKeyboardRect != null)
        {
            // Unsubscribes only when a callback was given, matching the conditional subscription
            // in Create.
            m_EmailTextField.KeyboardRectChanged -= m_OnChangeKeyboardRect;
        }
    }

    public void Create(Rect _Rect, Action _Close, Action<Rect> _OnChangeKeyboardRect)
    {
        Create(_Rect);

        // Must be stored before the subscription at the end of Create, because DoDestroy reads
        // this field.
        m_OnChangeKeyboardRect = _OnChangeKeyboardRect;

        UIText.Create(this,
            "title",
            new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 43f),
            Language.Get("PROFILE_DIALOG_RESET_PASSWORD_TITLE"),
            UIRender.GetStyle("dialog_title"));

        UIText.Create(this,
            "message",
            new Rect(
                RectInLCS.x + 67f,
                RectInLCS.y + 72f,
                RectInLCS.width - 129f,
                29f),
            Language.Get("PROFILE_DIALOG_RESET_PASSWORD_TEXT"),
            UIRender.GetStyle("dialog_message"));

        m_EmailTextField = UITextField.Create(this,
            "field_email",
            new Rect(
                RectInLCS.x + 58f,
                RectInLCS.y + 109f,
                RectInLCS.width - 108f,
                57f),
            String.Empty,
            Language.Get("PROFILE_DIALOG_RESET_PASSWORD_ENTER_EMAIL"),
            UIRender.GetStyle("textfield_one_line"),
            255,
            true,
            UIKeyboardType.Email,
            true,
            false);

        m_ResetButton = UIButton.Create(this,
            "button_reset",
            new Rect(
                RectInLCS.x + (RectInLCS.width - 273f) * 0.5f + 12f - 5f + 15f,
                RectInLCS.yMax - 90f + 12f - 5f + 13f,
                228f,
                51f),
            true,
            false,
            false,
            Language.Get("PROFILE_DIALOG_RESET_PASSWORD_BUTTON_RESET"),
			UIContentButton.ButtonType.PositiveRadial.ToStyle(),
            delegate
            {
                UIProcessing.Instantiate();

                SendResetRequest(m_EmailTextField.Text);

                // The panel closes immediately. The response handler uses only the captured email,
                // not the text field.
                _Close();
            },
			UIButtonHoverModificator.AppearingEffect);

        // The field starts empty, so the button begins disabled and dimmed until TextChanged
        // reports a valid address.
        UpdateResetButton(false);

        m_EmailTextField.TextChanged += delegate(string _Text)
            {
                UpdateResetButton(Utility.IsEmailAddressValid(_Text));
            };

        if(m_OnChangeKeyboardRect != null)
        {          
            m_EmailTextField.KeyboardRectChanged += m_OnChangeKeyboardRect;
        }
    }

    private void UpdateResetButton(bool _ValidEmail)
    {
        m_ResetButton.Condition = _ValidEmail;
        // An invalid address leaves the button at 70% opacity on top of disabling it.
        m_ResetButton.Color = _ValidEmail ? UnityEngine.Color.white : new UnityEngine.Color(1, 1, 1, 0.7f);
    }

    private void SendResetRequest(string _Email)
    {
        HttpManager.GET(
            "reset password",
            string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/forgot.php?rand={1}&mail={2}&json=1&{3}",
                AppConfig.AUTOMATION_DOMAIN_NAME,
                Mathf.FloorToInt(UnityEngine.Random.value * 1000f),
                WWW.EscapeURL(_Email),
                Utility.GetRequestParams(false)),
            delegate(HttpManager.Request www)
            {
                // The overlay is removed on every reply, whether it succeeded or failed.
                UIProcessing.DestroyInstance();

                if(string.IsNullOrEmpty(www.error))
                {
                    try
                    {
                        JsonData data = JsonMapper.ToObject(www.text);

                        // Malformed JSON throws here and lands in the catch below, which only logs
                        // the error and shows no dialog.
                        JsonData code = data["code"];

                        if(code.IsString)
                        {
                            string sCode = (string)code;
                            int nCode;

                            if(int.TryParse(sCode, out nCode))
                            {
                                string txt = null;
                                // Only codes 0, -1 and -2 have texts. Any other number, a
                                // non-numeric string, or a non-string code falls through to the
                                // server's "message" field.
                                switch(nCode)
                                {
                                    case 0: txt = "OK_RESET_PASSWORD"; break;
                                    case -1: txt = "ERROR_RESET_PASSWORD_NOT_FOUND"; break;
                                    case -2: txt = "ERROR_RESET_PASSWORD_ALREADY_SENT"; break;
                                }

                                if(txt != null)
                                {
                                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                        Language.Get("GENERAL_MESSAGE"),
                                        Utility.StringFormat(Language.Get(txt), _Email),
                                        true, UIDialog.BehaviourType.HideIfHidden, nCode == 0);

                                    // This is logged for the success code too, since txt is logged
                                    // whatever its value.
                                    StatisticManager.LogErrorMessage(txt);
                                    return;
                                }
                            }
                        }

                        JsonData messageData = data["message"];

                        if(messageData.IsString)
                        {
                            string message = (string)messageData;

                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                Language.Get("GENERAL_MESSAGE"),
                                message,
                                true, UIDialog.BehaviourType.HideIfHidden, false);
                        }
                        else
                        {
                            // Reached when neither a known code nor a string message is present.
                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                Language.Get("ERROR"),
                                Language.Get("ERROR_CANT_RESET_PASSWORD"),
                                true, UIDialog.BehaviourType.HideIfHidden, false);

                            StatisticManager.LogErrorMessage("ERROR_CANT_RESET_PASSWORD");
                        }
                    }
                    catch(Exception e)
                    {
                        Print.LogError(e.ToString());
                    }
                }
                else
                {
                    // A transport error shows the same generic failure dialog without parsing the
                    // body.
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                        Language.Get("ERROR"),
                        Language.Get("ERROR_CANT_RESET_PASSWORD"),
                        true, UIDialog.BehaviourType.HideIfHidden, false);

                    StatisticManager.LogErrorMessage("ERROR_CANT_RESET_PASSWORD");
                }
            }, false, true);
    }
}
