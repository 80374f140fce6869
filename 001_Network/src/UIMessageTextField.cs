/*
 * Provides a message-entry bubble whose height follows its wrapped text. FitRectAndBuildStyle
 * sizes it inside m_MaxArea, anchored to that area's bottom edge so it grows upward, and
 * UpdateTextField reruns that sizing and moves every child to the new rects. A left-hand slot
 * holds either a camera-attach button or the speech-input controls. CheckExtraButtons creates and
 * removes those controls from Create, from the AttachButtonSupport setter and on every Update.
 * Text leaves through SendMessageHandler, which passes non-blank text to the send callback and
 * clears the field. An attached screenshot is uploaded instead by a coroutine that posts a form
 * over HTTP.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class UIMessageTextField : UINode
{
    Rect m_MaxArea;
    System.Action<string> m_Send;

    UINode m_Background;
    UITextField m_TextField;
    UIButton m_SendButton;
    UILabel m_SendButtonImg;

    UILabel m_SpeechState;
    UIImage m_SpeechIcon;
    UIMessageProgress m_SpeechProgress;
    UIButton m_SpeechButton;
    Recognizer m_Recognizer;

    UIButton m_AddPictureButton;
    UISupportAttach m_AttachNode;
    string m_AttachFilename;

    bool m_Dark;
    bool m_AddAttachButton;

    bool m_ContinueEditingAfterSend;

    int m_SendButtonWidth;
    string m_SendButtonStyleName;

    /// <summary>
    /// Subscriptions are forwarded to the inner text field, so adding a handler before Create has
    /// built that field does nothing.
    /// </summary>
    public event System.Action<Rect> KeyboardRectChanged
    {
        add { if(m_TextField.IsNotNULL()) m_TextField.KeyboardRectChanged += value; }
        remove { if(m_TextField.IsNotNULL()) m_TextField.KeyboardRectChanged -= value; }
    }
    public event System.Action<string> ChangesReverted
    {
        add { if(m_TextField.IsNotNULL()) m_TextField.EditingEndedChangesReverted += value; }
        remove { if(m_TextField.IsNotNULL()) m_TextField.EditingEndedChangesReverted -= value; }
    }

    // class methods----------------------------------
    public static UIMessageTextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, int _SendButtonWidth, string _SendButtonStyleName,
                                            System.Action<string> _Send, bool _Dark = false, bool _AddAttachButton = false, 
                                            bool _ContinueEditingAfterSend = false)
    {
        UIMessageTextField result = UITools.CreateObject<UIMessageTextField>(_Group, _ID);
        result.Create(_Rect, _Text, _SendButtonWidth, _SendButtonStyleName, _Send, _Dark, _AddAttachButton, _ContinueEditingAfterSend);
        return result;
    }

    // class properties-------------------------------
    public UITextField TextField
    {
        get { return m_TextField; }
    }

    public bool IsEditing
    {
        get { return m_TextField.IsNULL() ? false : m_TextField.IsEditing; }
    }

    int TopMargin
    {
        get
        {
            // Dark mode uses tighter margins, and the HD and non-HD values differ. These feed
            // TextHeight, the padding and every child rect.
            return AppConfig.IS_HD ? (m_Dark ? 2 : 10) : 16;
        }
    }

    int BottomMargin
    {
        get
        {
            return AppConfig.IS_HD ? (m_Dark ? 2 : 18) : 24;
        }
    }

    UIStyle SpeechStateStyle
    {
        get
        {
            return m_Dark ? UIRender.GetStyle("messages_recstate_dark") : UIRender.GetStyle("messages_recstate");
        }
    }

    int RightMargin
    {
        get
        {
            return m_Dark ? 5 : 42;
        }
    }

    int LeftMargin
    {
        get
        {
            return m_Dark ? 5 : 19;
        }
    }

    int TextHeight
    {
        get
        {
            return Mathf.FloorToInt(RectInLCS.height) - (TopMargin + BottomMargin);
        }
    }

    public bool HasFocus
    {
        get
        {
            return m_TextField.IsNULL() ? false : m_TextField.IsEditing;
        }
    }

    float SendButtonOverHeight
    {
        get
        {
            return 15;
        }
    }

    Rect SendButtonRectZone
    {
        get
        {
            // The hit zone extends 5 px further left than the visible button and
            // SendButtonOverHeight above and below it. With a width of 100, a right margin of 42
            // and a TextHeight of 60, the button starts at xMax - 142 with height 61, and the zone
            // starts at xMax - 147 with height 91.
            return new Rect(RectInLCS.xMax - m_SendButtonWidth - RightMargin - 5, RectInLCS.y + TopMargin - SendButtonOverHeight, m_SendButtonWidth + 5,
                             TextHeight + 1 + 2 * SendButtonOverHeight);
        }
    }

    Rect SendButtonRect
    {
        get
        {
            return new Rect(RectInLCS.xMax - m_SendButtonWidth - RightMargin, RectInLCS.y + TopMargin, m_SendButtonWidth, TextHeight + 1);
        }
    }

    public bool AttachButtonSupport
    {
        get
        {
            return m_AddAttachButton;
        }

        set
        {
            m_AddAttachButton = value;
            CheckExtraButtons();
        }
    }

    bool AttachButtonEnable
    {
        // The attach button needs both the flag and a platform that supports a camera prompt; when
        // either is missing, the slot can go to speech input instead.
        get { return m_AddAttachButton && PhotoPicker.supportPromtType(PhotoPicker.PromptType.PROMPT_CAMERA); }
    }

    public Rect MaxArea
    {
        set
        {
            m_MaxArea = value;
            // Changing the area immediately refits the bubble and relays out the children around
            // the current text.
            if (m_TextField.IsNotNULL()) UpdateTextField(m_TextField.Text);
        }

        get
        {
            return m_MaxArea;
        }
    }

    Rect TextFieldRect
    {
        get
        {
            return MsgAreaPadding.Remove(RectInLCS);
        }
    }

    Rect SpeechIconRect
    {
        get
        {
            // The icon is a square whose side is the smaller of the sprite width and the text
            // height, so it never overflows a short bubble.
            return new Rect(RectInLCS.xMin + LeftMargin, RectInLCS.yMin + TopMargin,
                                        Mathf.Min(SpeechIconSize, TextHeight), Mathf.Min(SpeechIconSize, TextHeight));
        }
    }

    UIStyle SpeechStyle
    {
        get
        {
            string tstyleName = "messages_mic";
            if (AppConfig.IS_HD && m_Dark) tstyleName += "_dark";
            if (AppConfig.IS_HD) tstyleName += "_hd";
            return UIRender.GetStyle(tstyleName);
        }
    }

    UIStyle BubbleStyle
    {
        get
        {
            string tstyleName = "messages_newmsg_bubble";
            if (m_Dark) tstyleName += "_dark";
            if (AppConfig.IS_HD) tstyleName += "_hd";
            return UIRender.GetStyle(tstyleName);
        }
    }

    UIStyle TextFieldStyle
    {
        get
        {
            string tstyleName = "messages_newmsg_textfield";
            if (AppConfig.IS_HD && m_Dark) tstyleName += "_dark";
            if (AppConfig.IS_HD) tstyleName += "_hd";
            return UIRender.GetStyle(tstyleName);
        }
    }

    UIStyle SendButtonBgStyle
    {
        get
        {
            string tstyleName = m_SendButtonStyleName;
            if (m_Dark) tstyleName += "_dark";
            if (AppConfig.IS_HD) tstyleName += "_hd";
            return UIRender.GetStyle(tstyleName);
        }
    }

    int SpeechIconSize
    {
        get
        {
            return Mathf.RoundToInt(SpeechStyle.SpriteSize.width);
        }
    }

    public string Text
    {
        get
        {
            return m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty;
        }

        set
        {
            if (m_TextField.IsNotNULL()) m_TextField.Text = value;
        }
    }

    RectOffset MsgAreaPadding
    {
        get
        {
            // The arguments are left, right, top and bottom. The left edge clears the icon slot
            // plus 5 px when a left-hand button can appear, and falls back to LeftMargin
            // otherwise. The right edge reserves the send button, plus 5 px in the light style.
            return new RectOffset((Account.instance.EnableSpeechKit || AttachButtonEnable) ? Mathf.RoundToInt(SpeechIconRect.xMax) + 5 : LeftMargin,
                                  RightMargin + m_SendButtonWidth + (m_Dark ? 0 : 5), TopMargin, BottomMargin);
        }
    }
    
    public void Create(Rect _Rect, string _Text, int _SendButtonWidth, string _SendButtonStyleName, System.Action<string> _Send,
                       bool _Dark, bool _AddAttachButton, bool _ContinueEditingAfterSend)
    {
        // The flag and width fields below must be set before FitRectAndBuildStyle runs, because
        // the margins, padding and style names read them.
        base.Create(_Rect);

        BecomeFocusController();
        // Touches are accepted SendButtonOverHeight above and below the bubble, matching the send
        // hit zone that extends past it.
        TouchOffset = new RectOffs(0, 0, -SendButtonOverHeight, SendButtonOverHeight);

        m_Dark = _Dark;
        m_ContinueEditingAfterSend = _ContinueEditingAfterSend;
        m_SendButtonWidth = _SendButtonWidth;
        m_SendButtonStyleName = _SendButtonStyleName;

        m_AddAttachButton = _AddAttachButton;

        // The first fit is confined to the rect passed in; MaxArea can widen or move it later.
        m_MaxArea = RectInLCS;
        m_Send = _Send;

        // Sizing runs before the children are created, so they are built at the fitted rects. The
        // returned style is the one the text field is created with.
        UIStyle tstyle = FitRectAndBuildStyle(_Text);

        m_Background = UIImage.Create(this, "background", RectInLCS, BubbleStyle);

        // Text field
        m_TextField = UITextField.Create(this, "message_field", TextFieldRect, _Text, string.Empty, tstyle, 250, true, UIKeyboardType.Message, true, false);
        m_TextField.EnableAttribute(UIAttributeClipping.ID, true);
        m_TextField.TextChanged += UpdateTextField;
        // Confirming an edit from the keyboard sends like the button does, but through the path
        // that can restart editing.
        m_TextField.EditingEndedChangesConfirmed += (string text)=> { SendMessage(); };

        // Send message button
        m_SendButton = UIButton.Create(this, "send_button", SendButtonRectZone, Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"), UIStyle.none, SendMessageButtonAction); 
        m_SendButtonImg = UILabel.Create(this, "send_button", SendButtonRect, Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"), SendButtonBgStyle);
        // The label ignores events so that taps fall through to the invisible button beneath it.
        m_SendButtonImg.IgnoreEvents = true;

        CheckExtraButtons();
    }

    public void BeginEditing()
    {
        if (m_TextField.IsNotNULL())
        {
            m_TextField.StartEditing();
        }
    }

    void AddScreenshotAttach(string _Path)
    {
        if (!string.IsNullOrEmpty(_Path))
        {
            // The attachment preview takes the text field's rect, so the field and the picture
            // button are made fully transparent rather than removed.
            m_AddPictureButton.SetAlpha(0.0f);
            m_TextField.SetAlpha(0.0f);

            // The preview's delete callback routes back to DeleteScreenshotAttach, which restores
            // the hidden controls.
            m_AttachNode = UISupportAttach.Create(this, "attached_screenshot", TextFieldRect, Path.GetFileNameWithoutExtension(_Path), (name) => { DeleteScreenshotAttach(); });
            m_AttachFilename = _Path;
        }
    }

    void DeleteScreenshotAttach()
    {
        m_AttachNode.Remove();
        m_AddPictureButton.SetAlpha(1.0f);
        m_TextField.SetAlpha(1.0f);
    }

    public void ChangeCheckFocus(bool _Check)
    {
        // The argument is inverted because the text field stores the opposite flag.
        m_TextField.DontCheckFocus = !_Check;
    }

    void Update()
    {
        if (m_SpeechIcon.IsNotNULL())
            m_SpeechIcon.State = ((m_Recognizer != null) && (m_Recognizer.Status == Recognizer.State.Recording)) ? UIStyleStateType.Active : UIStyleStateType.Normal;

        if (m_SpeechProgress.IsNotNULL())
        {
            if ((m_Recognizer != null) && (m_Recognizer.Status == Recognizer.State.Recording))
            {
                m_SpeechProgress.gameObject.SetActive(true);
                // RecTime - Time.time is treated as the seconds left. With MaxTime 10 and 4 s
                // left, the progress is 1 - 0.4 = 0.6; once time runs out it stays at 1.
                m_SpeechProgress.Progress = Mathf.Clamp01(1.0f - Mathf.Max(0.0f, m_Recognizer.RecTime - Time.time) / m_Recognizer.MaxTime);
            }
            else
            {
                m_SpeechProgress.gameObject.SetActive(false);
            }
        }

        if (m_SendButtonImg.IsNotNULL())
        {
            // While a recognizer exists, the send button acts as cancel (see
            // SendMessageButtonAction), so its caption follows that.
            m_SendButtonImg.Text = m_Recognizer != null ? Language.Get("GENERAL_CANCEL") : Language.Get("MESSAGES_SEND_MESSAGE_BUTTON");

            // The button is dimmed to 30 % alpha when pressing it would do nothing: blank text, no
            // attachment and no recognizer.
            if (Text.Trim() != string.Empty || m_AttachNode.IsNotNULL() || (m_Recognizer != null))
                m_SendButtonImg.Color = Color.white;
            else
                m_SendButtonImg.Color = new Color(1, 1, 1, 0.3f);
        }

        if (m_AddPictureButton.IsNotNULL())
        {
            // The attach button's tap handler returns early whenever text is present, so it is
            // dimmed in that case.
            m_AddPictureButton.Color = (Text != string.Empty) ? new Color(1, 1, 1, 0.3f) : Color.white;
        }

        if (m_SpeechState.IsNotNULL() && m_TextField.IsNotNULL())
        {
            if (m_Recognizer == null)
            {
                m_SpeechState.gameObject.SetActive(false);
            }
            else
            {
                m_SpeechState.gameObject.SetActive(true);

                string tText = string.Empty;
                if (m_Recognizer.Status == Recognizer.State.Procissing)
                {
                    tText = Language.Get("MESSAGES_RECOGNIZE_PROCESSING");
                }
                else if (m_Recognizer.Status == Recognizer.State.Recording)
                {
                    // Seconds left are rounded to two digits, so 7.4 s shows as "00:07".
                    tText = string.Format("00:{0} {1}", Mathf.Max(0.0f, m_Recognizer.RecTime - Time.time).ToString("00"), Language.Get("MESSAGES_TALKING_PROCESSING"));
                }

                m_SpeechState.Text = tText;
            }
        }

        // Runs every frame, so attach or speech availability that changes at runtime is picked up.
        // When nothing changes, the method only refreshes the speech button state.
        CheckExtraButtons();
    }

    void CheckExtraButtons()
    {
        bool tAttachButton = AttachButtonEnable;
        // The attach button takes priority; speech controls appear only when attaching is
        // unavailable, since both use SpeechIconRect.
        bool tSpeechButton = !tAttachButton && Account.instance.EnableSpeechKit;

        bool tNeedUpdateTextField = false;

        if (tAttachButton && m_AddPictureButton.IsNULL())
        {
            m_AddPictureButton = UIButton.Create(this, "addscreenshot_button", SpeechIconRect, string.Empty, UIRender.GetStyle("messages_attach_button"), () =>
                {
                    // A picture can be added only while the text is empty; a new pick replaces any
                    // existing attachment.
                    if (!string.IsNullOrEmpty(Text)) return;

                    if (m_AttachNode.IsNotNULL())
                    {
                        DeleteScreenshotAttach();
                    }

                    // The processing overlay stays up until the photo picker reports either a path
                    // or an error.
                    UIProcessing.Instantiate();
                    PhotoPicker.promptPhoto(PhotoPicker.PromptType.PROMPT_CAMERA, "screenshot", (int)UICamera.width, (int)UICamera.height, false,
                    (string _Path) =>
                    {
                        UIProcessing.DestroyInstance();
                        AddScreenshotAttach(_Path);
                    },
                    (string _Error) =>
                    {
                        UIProcessing.DestroyInstance();
                    });
                });

            // Each creation or removal changes MsgAreaPadding or adds a child, so the layout is
            // refreshed once at the end.
            tNeedUpdateTextField = true;
        }
        else if (!tAttachButton)
        {
            if (m_AttachNode.IsNotNULL())
            {
                DeleteScreenshotAttach();
                tNeedUpdateTextField = true;
            }

            if (m_AddPictureButton.IsNotNULL())
            {
                m_AddPictureButton.Remove();
                tNeedUpdateTextField = true;
            }
        }

        if (tSpeechButton)
        {
            if (m_SpeechIcon.IsNULL())
            {
                m_SpeechIcon = UIImage.Create(this, "speech_icon", SpeechIconRect, UIStyleStateType.Normal, SpeechStyle);
                tNeedUpdateTextField = true;
            }

            if (m_SpeechProgress.IsNULL())
            {
                m_SpeechProgress = UIMessageProgress.Create(this, "speech_progress", SpeechIconRect, UIStyleStateType.Normal, false, UIRender.GetStyle("messages_progress"));
                m_SpeechProgress.gameObject.SetActive(false);
                m_SpeechProgress.Color = Utility.CreateColor(21, 120, 251);
                tNeedUpdateTextField = true;
            }

            if (m_SpeechState.IsNULL())
            {
                m_SpeechState = UILabel.Create(this, "speech_state", m_TextField.Rect, string.Empty, SpeechStateStyle);
                m_SpeechState.gameObject.SetActive(false);
                tNeedUpdateTextField = true;
            }

            if (m_SpeechButton.IsNULL())
            {
                m_SpeechButton = UIButton.Create(this, "speech_button", SpeechIconRect, string.Empty, UIStyle.none, () =>
                {
                    // The first tap starts recognition, and recognized text is appended to the
                    // current text. A tap while recording stops it; in any other state a tap does
                    // nothing.
                    if (m_Recognizer == null)
                        m_Recognizer = SpeechManager.instance.Begin(
                            (_Result) => { if (!string.IsNullOrEmpty(_Result)) Text = Text + _Result; }
                            );
                    else if (m_Recognizer.Status == Recognizer.State.Recording)
                        m_Recognizer.Stop();
                });

                tNeedUpdateTextField = true;
            }

            // Speech input is blocked and dimmed while the keyboard is editing.
            m_SpeechButton.IgnoreEvents = IsEditing;
            m_SpeechIcon.Color = IsEditing ? new Color(1, 1, 1, 0.3f) : Color.white;
        }
        else
        {
            if (m_SpeechIcon.IsNotNULL())
            {
                m_SpeechIcon.Remove();
                tNeedUpdateTextField = true;
            }

            if (m_SpeechState.IsNotNULL())
            {
                m_SpeechState.Remove();
                // The text field is reactivated in case it was deactivated, so it is visible once
                // the speech state label is gone.
                if (m_TextField.IsNotNULL()) m_TextField.gameObject.SetActive(true);
                tNeedUpdateTextField = true;
            }

            if (m_SpeechButton.IsNotNULL())
            {
                m_SpeechButton.Remove();
                tNeedUpdateTextField = true;
            }

            if (m_Recognizer != null)
            {
                m_Recognizer.Remove();
                tNeedUpdateTextField = true;
            }
        }

        if (tNeedUpdateTextField)
        {
            UpdateTextField(m_TextField.Text);
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // The recognizer is released with the field so that it does not keep running after
        // destruction.
        if (m_Recognizer != null)
            m_Recognizer.Remove();
        m_Recognizer = null;
    }

    // actions----------------------------------------
    void UpdateTextField(string _Text)
    {
        // Only the rect is refitted here; the text field keeps the style it already has.
        FitRectAndBuildStyle(_Text, false);
        if (m_Background.IsNotNULL()) m_Background.Rect = RectInLCS;
        if (m_TextField.IsNotNULL()) m_TextField.Rect = TextFieldRect;
        if (m_AttachNode.IsNotNULL()) m_AttachNode.Rect = TextFieldRect;
        if (m_SpeechState.IsNotNULL()) m_SpeechState.Rect = TextFieldRect;
        if (m_SendButton.IsNotNULL()) m_SendButton.Rect = SendButtonRectZone;
        if (m_SendButtonImg.IsNotNULL()) m_SendButtonImg.Rect = SendButtonRect;
        if (m_SpeechIcon.IsNotNULL()) m_SpeechIcon.Rect = SpeechIconRect;
        if (m_SpeechProgress.IsNotNULL()) m_SpeechProgress.Rect = SpeechIconRect;
        if (m_SpeechButton.IsNotNULL()) m_SpeechButton.Rect = SpeechIconRect;
        if (m_AddPictureButton.IsNotNULL()) m_AddPictureButton.Rect = SpeechIconRect;
    }
    
    UIStyle FitRectAndBuildStyle(string _Text, bool _buildStyle = true)
    {
        float max_width = m_MaxArea.width;
        float max_height = m_MaxArea.height;

        // The text width and the maximum height subtract both the bubble padding and the text
        // field style's own padding.
        RectOffset textfield_padding = TextFieldStyle.Padding;

        float full_width = max_width - MsgAreaPadding.horizontal;
        float text_width = full_width - textfield_padding.horizontal;

        float full_padding = MsgAreaPadding.vertical + textfield_padding.vertical;
        float text_max_height = max_height - full_padding;

        // When building, the style comes from GetFitStyle for the text within the available width
        // and height; otherwise the stock style is used.
        UIStyle inner_style =  _buildStyle ? TextFieldStyle.GetFitStyle(_Text, text_width, text_max_height) : TextFieldStyle;

        // The height of one character sets the minimum, so an empty field keeps a single line of
        // height.
        float empty_height = inner_style.CalcSize("X", text_width).y;
        Vector2 text_size = inner_style.CalcSize(_Text, text_width);
        // The text height is clamped between one line and the available height. For example, with
        // a max area height of 300 and a total padding of 50, a measured height of 400 becomes
        // 250, and the bubble fills the whole area.
        float text_height = Mathf.Clamp(text_size.y, empty_height, text_max_height);

        float full_height = text_height + full_padding;
        // The bottom is kept at m_MaxArea.yMax and the full area width is used, so extra lines
        // push the top edge upward.
        Rect = new Rect( m_MaxArea.xMin, m_MaxArea.yMax - full_height, m_MaxArea.width, full_height );

        return inner_style;
    }
    
    void SendMessageButtonAction()
    {
        // An attachment is sent before anything else. An active recognizer turns the button into
        // cancel. Otherwise only text with non-whitespace content is sent.
        if (m_AttachNode.IsNotNULL())
        {
            SendScreenshot();
        }
        else if (m_Recognizer != null)
        {
            m_Recognizer.Remove();
            m_Recognizer = null;
        }
        else if (!string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Text.Trim()))
        {
            SendMessageHandler(true);
        }
    }

    void SendMessage()
    {
        SendMessageHandler(false);
    }

    void SendMessageHandler(bool _SendButton)
    {
        // The send button closes the keyboard unless editing should continue.
        if( _SendButton && !m_ContinueEditingAfterSend ) m_TextField.StopEditing(false);

        if (m_Send != null)
        {
            // Whitespace-only text is never passed on, but it is still cleared below.
            if (!string.IsNullOrEmpty(Text ) && !string.IsNullOrEmpty(Text.Trim( )))
                m_Send(Text);
        }

        Text = string.Empty;

        // Keyboard confirmation ends editing, so editing is restarted when the field should stay
        // open after sending.
        if (!_SendButton && m_ContinueEditingAfterSend) m_TextField.StartEditing();
    }

    void OnCantLoadImage()
    {
        UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Get("CANNOT_LOAD_FILE"), true, UIDialog.BehaviourType.HideIfHidden, false);
        StatisticManager.LogErrorMessage("CANNOT_LOAD_FILE");
    }

    void SendScreenshot()
    {
        // Stopping by name before starting keeps only one upload coroutine running.
        StopCoroutine("SendScreenshotCor");
        StartCoroutine("SendScreenshotCor");
    }

    IEnumerator SendScreenshotCor()
    {
        UIProcessing.Instantiate();
        // The overlay is shown first, then the coroutine waits frame by frame until the game
        // client reports a connection.
        do
        {
        yield return new WaitForEndOfFrame();
        } while (!GameClient.instance.IsConnected);

        string path = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/form", AppConfig.SUPPORT_DOMAIN_NAME);
        WWWForm form = new WWWForm();
        form.AddField("token", Account.instance.AuthToken);
        form.AddField("account_id", Account.instance.ID.ToString());
        form.AddField("project", HWUtils.getBundleDisplayName());
        form.AddField("app_version", HWUtils.getBundleVersion());
        form.AddField("os_version", WWW.EscapeURL(HWUtils.getOSVersion()));
        form.AddField("device_model", SystemInfo.deviceModel);
        form.AddField("language", Language.Current);
        form.AddField("bundle_id", HWUtils.getBundleIdentifier()); 
        
        // The component may have been destroyed during the wait, and the attach filename is read
        // from it below.
        if (this.IsNULL())
        {
            yield break;
        }

        byte[] imageData = Utility.LoadImageFromFile(m_AttachFilename);
        // If the image cannot be loaded, the overlay is dropped and an error dialog is shown
        // instead of posting.
        if (imageData != null) form.AddBinaryData("screenshot", imageData, m_AttachFilename, "image/jpeg");
        else { UIProcessing.DestroyInstance(); OnCantLoadImage(); yield break; }

        form.AddField("comment", Language.Get("SUPPORT_SCREENSHOT_ATTACHED"));

        HttpManager.POST("attach screenshot", path, form,
         (HttpManager.Request www) =>
         {
             UIProcessing.DestroyInstance();
             // The response callback hides the overlay and, only if this component still exists,
             // removes the sent attachment.
             if (this.IsNotNULL()) DeleteScreenshotAttach();
         });
    }
}
