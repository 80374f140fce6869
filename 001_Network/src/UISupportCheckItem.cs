/*
 * Expandable support question with a checkbox. When it is first selected, CreateContent builds a
 * description, a send button, a multiline input and up to three screenshot attachments, each only
 * if the question type or PhotoPicker allows it. All layout values are computed properties derived
 * from the current nodes, attachment count and m_OpenState, and UpdateRects reapplies them after
 * every change: toggle, text resize, attach add or delete, Clear. m_OpenState is 0 or 1 and scales
 * content height and alpha, so closing collapses the content without destroying it. Sending hands
 * the question key, input text and the live attachments dictionary to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UISupportCheckItem : UINode
{
    /// <summary>
    /// At this count the attach controls are hidden and AddAttach refuses more.
    /// </summary>
    const int MAX_IMAGES = 3;
    const float ITEM_OFFSET = 5f;
    const float BUTTON_WIDTH = 175f;
    const float INPUT_NODE_MARGIN = 50;
    const float STANDARD_MARGIN = 48.0f;

    // -------------------- Fields --------------------
    private Dictionary<string, string> m_Attaches = new Dictionary<string, string>();
    /// <summary>
    /// Attach nodes in the order added; m_Attaches maps each attachment name (file name without
    /// extension) to its path, and the two are kept in step.
    /// </summary>
    private List<UISupportAttach> m_AttachNodes = new List<UISupportAttach>(MAX_IMAGES);
    private SupportItem m_SupportItem;
	private UIToggle m_Toggle;
	private UIText m_Label;
	private UIImage m_Background;
	private UINode m_ContentNode;
	private UINode m_CommentNode;
	private UINode m_InputBack;
	private UIMultilineTextField m_TextField;
    private UIButton m_SendButton;
    private UINode m_AttachButtonBack;
    private UINode m_AttachLabel;
    private UIText m_AttachCountLabel;
    private UINode m_AttachButton;

	private Action<UISupportCheckItem> m_OnSelected;
    private Action<string, string, Dictionary<string, string>> m_SendAction;
    private Action<Rect> m_KeyboardRectChanged;
	/// <summary>
	/// 0 when closed, 1 when open; multiplies content height and alpha in UpdateRects.
	/// </summary>
	private float m_OpenState;

    // -------------------- Constructors / Destructors --------------------
    public static UISupportCheckItem Create(UINode _Parent, string _ID, Rect _Rect, SupportItem _Item, bool _Selected,
        Action<UISupportCheckItem> _OnSelected, Action<string, string, Dictionary<string, string>> _SendAction, Action<Rect> _KeyboardRectChanged)
	{
        UISupportCheckItem result = UITools.CreateObject<UISupportCheckItem>(_Parent, _ID);
        result.Create(_Rect, _Item, _Selected, _OnSelected, _SendAction, _KeyboardRectChanged);
		return result;
	}

	// -------------------- Methods --------------------
    /// <summary>
    /// Возвращает вопрос
    /// </summary>
    public string Question
    {
        get
        {
            return m_SupportItem.NameKey;
        }
    }

    /// <summary>
    /// Получает/задает значение, показывающее выбран ли пункт
    /// </summary>
	public bool Toggled
	{
		get
		{
			return m_Toggle.Toggled;
		}
		set
		{
            // A repeated value is ignored; otherwise the checkbox and layout are updated directly,
            // without calling m_OnSelected.
            if (value == m_Toggle.Toggled)
            {
                return;
            }

			m_Toggle.Toggled = value;
			UpdateState(value);
		}
	}

    public SupportQuestionType Type
    {
        get
        {
            return m_SupportItem.QuestionType;
        }
    }

    /// <summary>
    /// Получает событие по выбору пункта
    /// </summary>
    public Action<UISupportCheckItem> OnSelected
    {
        get
        {
            return m_OnSelected;
        }
    }

    public UIMultilineTextField TextField
    {
        get
        {
            return m_TextField;
        }
    }
    /// <summary>
    /// Размер нода "Отправить"
    /// </summary>
    Rect SendButtonRect
    {
        get
        {
            // Right-aligned at width - 175 - 5 + 6, i.e. 626 on an 800-wide item. Vertically: 2 on
            // the label row when inline, 5 below the input background when it is active, otherwise
            // 0.
            return new Rect(RectInLCS.width - BUTTON_WIDTH - (float)ITEM_OFFSET + 6f, InlineButton ? 2f : m_InputBack != null && m_InputBack.gameObject.activeSelf ? ITEM_OFFSET + m_InputBack.Rect.yMax : 0f, BUTTON_WIDTH, 46f);
        }
    }

    /// <summary>
    /// Максимальный размер поля ввода
    /// </summary>
    Rect InputMaxRect
    {
        get
        {
            // Inset 5 on left, top and right of the background start rect, so x 10 and width W -
            // 20; height stays 500.
            return new Rect(InputBackgroundStartRect.x + 5f, InputBackgroundStartRect.y + 5f, InputBackgroundStartRect.width - 10f, InputBackgroundStartRect.height);
        }
    }

    /// <summary>
    /// Начальный размер фона поля ввода
    /// </summary>
    Rect InputBackgroundStartRect
    {
        get
        {
            // Starts under the description when there is one; the 500 height is a ceiling for the
            // field, not the drawn background.
            return new Rect(ITEM_OFFSET, m_CommentNode != null ? m_CommentNode.Rect.yMax : 0f, RectInLCS.width - 10f, 500f);
        }
    }

    /// <summary>
    /// Высота поля ввода текста
    /// </summary>
    float TextHeight
    {
        get
        {
            // Zero when the field is missing or inactive, so the attach rows then start right at
            // the top of the input area.
            return m_TextField != null && m_TextField.gameObject.activeSelf ? m_TextField.RectInLCS.height : 0f;
        }
    }

    /// <summary>
    /// Посчитанный размер поля ввода
    /// </summary>
    Rect InputBackgroundRect
    {
        get
        {
            // Height = 10 + text height + 53 per row, with an extra row for the attach button
            // until the limit: text 40 and one attachment gives 10 + 40 + 106 = 156; at three
            // attachments the button row is dropped, giving 209.
            return new Rect(InputBackgroundStartRect.x, InputBackgroundStartRect.y, InputBackgroundStartRect.width, 10f + TextHeight + (HasAttachButton() ? 53f * (m_Attaches.Count == MAX_IMAGES ? m_Attaches.Count : m_Attaches.Count + 1) : 0));
        }
    }

    Rect AttachButtonRect
    {
        get
        {
            // The attach button takes the slot right after the last attachment.
            return AttachNodeRect(m_Attaches.Count);
        }
    }

    Rect AttachLabelRect
    {
        get
        {
            return new Rect(INPUT_NODE_MARGIN, AttachButtonRect.y,
                               AttachButtonRect.width - 100f, AttachButtonRect.height);
        }
    }

    Rect AttachLabelCountRect
    {
        get
        {
            // The counter occupies the last 50 units of the row width.
            return new Rect(AttachButtonRect.width - INPUT_NODE_MARGIN, AttachButtonRect.y, INPUT_NODE_MARGIN, AttachButtonRect.height);
        }
    }

    /// <summary>
    /// Размер контента
    /// </summary>
    Rect ContentRect
    {
        get
        {
            // Content reaches down to the send button, else to the description; times m_OpenState,
            // the height is 0 when closed.
            float padding = m_SendButton != null ? m_SendButton.Rect.yMax : m_CommentNode != null ? m_CommentNode.Rect.yMax : 0f;
            // For an inline button the content starts at y 0 so the button shares the label's row.
            return new Rect(RectInLCS.x, InlineButton ? 0f : m_Label.Rect.yMax, RectInLCS.width, padding * m_OpenState);
        }
    }

    /// <summary>
    /// Размер фона с контентом
    /// </summary>
    Rect BackgroundRect
    {
        get
        {
            // The background covers the label and the open content, whichever reaches lower.
            return new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, Mathf.Max(ContentRect.yMax, m_Label.Rect.yMax));
        }
    }

    bool InlineButton
    {
        get
        {
            // Inline only for send-only questions whose label leaves room: label xMax 500 plus 175
            // fits an 800-wide item.
            return Type == SupportQuestionType.SendbuttonOnly && m_Label.Rect.xMax + BUTTON_WIDTH <= RectInLCS.width;
        }
    }

    public void Create(Rect _Rect, SupportItem _Item, bool _Selected, Action<UISupportCheckItem> _OnSelected,
        Action<string, string, Dictionary<string, string>> _SendAction, Action<Rect> _KeyboardRectChanged)
    {
        // Item and callbacks are stored before any child is built, since Question and the layout
        // properties read them.
        m_OnSelected = _OnSelected;
        m_SupportItem = _Item;
        m_SendAction = _SendAction;
        m_KeyboardRectChanged = _KeyboardRectChanged;

        base.Create(_Rect);

		UIStyle questionStyle = UIRender.GetStyle("support_item_label");
        // Question text wraps at width - 45, leaving room for the checkbox at the left.
        Vector2 questionSize = questionStyle.CalcScreenSize(Language.Get(Question), RectInLCS.width - 45f);
        UIStyle backStyle = UIRender.GetStyle("support_question_back");
		m_Background = UIImage.Create(this, "background", RectInLCS, backStyle);
		// The toggle spans the whole item; its changes arrive in StateChanged.
		m_Toggle = UIToggle.Create(this, "toggle", RectInLCS, _Selected, string.Empty, true, UIRender.GetStyle("support_checkbox"), StateChanged);
		m_Label = UIText.Create(this, "text", new Rect(RectInLCS.x + 45f, RectInLCS.y, questionSize.x, questionSize.y), Language.Get(Question), questionStyle);

        m_Background.Rect = BackgroundRect;

        // Only an initially selected item builds its content now; others build it on first
        // selection.
        if (_Selected)
        {
            UpdateState(_Selected);
        }

        ApplyBoundChildRectToSelf();
    }

    public void Clear()
    {
        // Resets the text and attachments but leaves the open state as it is.
        if (m_TextField.IsNotNULL())
        {
            m_TextField.Text = string.Empty;
        }

        m_Attaches.Clear();

        foreach (UINode node in m_AttachNodes)
        {
            node.Remove(-1f);
        }

        m_AttachNodes.Clear();

        UpdateRects();
    }

    bool HasDescription()
    {
        return m_SupportItem.QuestionType == SupportQuestionType.Frequently || m_SupportItem.QuestionType == SupportQuestionType.WithDescription;
    }

    bool HasSendButton()
    {
        return m_SupportItem.QuestionType == SupportQuestionType.SendbuttonOnly || m_SupportItem.QuestionType == SupportQuestionType.WithDescription;
    }

    bool HasInputField()
    {
        return m_SupportItem.QuestionType == SupportQuestionType.WithDescription;
    }

    bool HasAttachButton()
    {
        // Attachments are offered only when PhotoPicker reports support for the
        // BackgroundFromCamera prompt.
        return PhotoPicker.supportPromtType(PhotoPicker.PromptType.BackgroundFromCamera);
    }

	private void CreateContent()
	{
		// Starts under the label with zero height; UpdateRects sets its real rect.
		m_ContentNode = UINode.Create(this, "content_node", new Rect(RectInLCS.x, m_Label.Rect.yMax, RectInLCS.width, 0f));

        if (HasDescription())
        {
            UIStyle descrStyle = UIRender.GetStyle("support_item_description");
            string descrText = Language.Get(m_SupportItem.DescriptionKey, true, string.Empty);
            float descrHeight = descrStyle.CalcScreenHeight(descrText, RectInLCS.width - descrStyle.Padding.horizontal);
            m_CommentNode = UIText.Create(m_ContentNode, "desc", new Rect(0f, 0f, RectInLCS.width, descrHeight), descrText, descrStyle);
        }

        if (HasSendButton())
        {
            // Built before the input background exists, so SendButtonRect gives y 0 here; the
            // UpdateRects after CreateContent moves it below the input.
            m_SendButton = UIButton.Create(m_ContentNode, "send_button", SendButtonRect,
                Language.Get("POKER_SUPPORT_SEND"), UIRender.GetStyle("support_send_button"), SendData);
        }

        if (HasInputField())
        {
            m_InputBack = UIImage.Create(m_ContentNode, "input_back", InputBackgroundStartRect, UIRender.GetStyle("support_textbox_back"));
            m_TextField = UIMultilineTextField.Create(m_ContentNode, "text_field", InputMaxRect, string.Empty,
                Language.Get("POKER_SUPPORT_DESCRIBE"), UIRender.GetStyle("support_textbox"), 200, true, UIKeyboardType.Message, true, false);
            // Text growth re-runs layout so background, attach rows and send button follow the
            // field.
            m_TextField.OnChangeSize += UpdateRects;
            m_TextField.KeyboardRectChanged += m_KeyboardRectChanged;
            m_TextField.EditingStarted += () =>
            {
                // While editing, the field may grow to 160 high; when editing ends, confirmed or
                // reverted, it returns to the 500-high InputMaxRect.
                m_TextField.MaxArea = new Rect(0f, 0f, InputMaxRect.width, 160f);
            };
            m_TextField.EditingEndedChangesConfirmed += (string s) => { m_TextField.MaxArea = new Rect(0f, 0f, InputMaxRect.width, InputMaxRect.height); };
            m_TextField.EditingEndedChangesReverted += (string s) =>
            {
                m_TextField.MaxArea = new Rect(0f, 0f, InputMaxRect.width, InputMaxRect.height);
            };
            if (HasAttachButton())
            {
                m_AttachButtonBack = UIImage.Create(m_ContentNode, "attach_button_back", AttachButtonRect, UIRender.GetStyle("support_attach_back"));
                m_AttachLabel = UIText.Create(m_ContentNode, "label_attach", AttachLabelRect, Language.Get("POKER_SUPPORT_ATTACH"), style: UIRender.GetStyle("support_item_label"));
                // Counter text such as 0/3.
                m_AttachCountLabel = UIText.Create(m_ContentNode, "label_attach_count", AttachLabelCountRect, m_Attaches.Count + @"/" + MAX_IMAGES, style: UIRender.GetStyle("support_item_label"));
                m_AttachButton = UIButton.Create(m_ContentNode, "attach_button", AttachButtonRect, string.Empty, UIRender.GetStyle("support_attach_img"), AttachScreenshot);
            }
        }
	}

    private void UpdateRects()
    {
        // Nothing to lay out until a first selection has built the content.
        if (m_ContentNode.IsNULL())
        {
            return;
        }

        if (m_InputBack.IsNotNULL())
        {
            m_InputBack.Rect = InputBackgroundRect;
        }

        if (m_AttachButtonBack.IsNotNULL())
        {
            m_AttachButtonBack.Rect = AttachButtonRect;
        }

        if (m_AttachLabel.IsNotNULL())
        {
            m_AttachLabel.Rect = AttachLabelRect;
        }

        if (m_AttachButton.IsNotNULL())
        {
            m_AttachButton.Rect = AttachButtonRect;
        }

        if (m_SendButton.IsNotNULL())
        {
            m_SendButton.Rect = SendButtonRect;
        }
        if (m_AttachCountLabel.IsNotNULL())
        {
            m_AttachCountLabel.Rect = AttachLabelCountRect;
        }

        // Background and content rects are set after the child rects they depend on.
        m_Background.Rect = BackgroundRect;
        m_ContentNode.Rect = ContentRect;

        m_ContentNode.SetAlpha(m_OpenState);

        // Re-stacks attachment nodes by list index, so deleting one moves the later ones up a row.
        for (int i = 0; i < m_AttachNodes.Count; i++)
        {
            if (m_AttachNodes[i].IsNotNULL())
            {
                m_AttachNodes[i].Rect = AttachNodeRect(i);
            }
        }

        if (m_AttachLabel.IsNotNULL())
        {
            m_AttachCountLabel.Text = (m_Attaches.Count + @"/" + MAX_IMAGES);
        }

        // At the limit of three the attach controls are hidden.
        bool active = m_Attaches.Count != MAX_IMAGES;

        if (m_AttachButtonBack.IsNotNULL())
        {
            m_AttachButtonBack.gameObject.SetActive(active);
        }

        if (m_AttachLabel.IsNotNULL())
        {
            m_AttachLabel.gameObject.SetActive(active);
        }
        
        if (m_AttachCountLabel.IsNotNULL())
        {
            m_AttachCountLabel.gameObject.SetActive(active);
        }

        if (m_AttachButton.IsNotNULL())
        {
            m_AttachButton.gameObject.SetActive(active);
        }

        ApplyBoundChildRectToSelf();
    }

    /// <summary>
    /// Checkbox callback: updates layout first, then notifies the owner.
    /// </summary>
    private void StateChanged(bool _State)
	{
		UpdateState(_State);
		if (m_OnSelected != null)
		{
			m_OnSelected(this);
		}
	}

	private void UpdateState(bool _State)
	{
		// Content is built only once, on the first open; later closes keep it.
		if (_State && m_ContentNode.IsNULL())
		{
			CreateContent();
		}

		m_OpenState = _State ? 1f : 0f;
        UpdateRects();
	}

    private void SendData()
	{
		if (m_SendAction != null)
		{
			// The live m_Attaches dictionary is passed rather than a copy, so a later Clear also
			// empties it for any holder of the reference.
			m_SendAction(m_SupportItem.NameKey, m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty, m_Attaches);
		}
	}

    private Rect AttachNodeRect(int _Index)
    {
        // Row i of the attach stack: y = start + text height + 10 + 53·i, 48 high. With
        // description bottom 60, text 40 and i = 2, y = 216.
        return new Rect(InputMaxRect.x,
                        InputBackgroundStartRect.y + TextHeight + 10f + _Index * 53f,
                        InputMaxRect.width, STANDARD_MARGIN);
    }

    void AttachScreenshot()
    {
        if (m_Attaches.Count == MAX_IMAGES)
            return;

        // The UIProcessing instance created here is destroyed in AddAttach or CancelAttach,
        // whichever the picker calls.
        UIProcessing.Instantiate();
        PhotoPicker.PromptType type = PhotoPicker.PromptType.BackgroundFromCamera;
        string destPath = "attach_";
        // Static counter shared by all items, so each prompt gets a fresh destination such as
        // attach_0, attach_1 during a run.
        int attachID = m_AttachID++;
        PhotoPicker.promptPhoto(type, destPath + attachID.ToString(), (int)UICamera.width, (int)UICamera.height, false, AddAttach, CancelAttach, null);
    }

    void DeleteAllScreenshots()
    {
        m_Attaches.Clear();
        foreach (UISupportAttach attach in m_AttachNodes)
        {
            attach.Remove();
        }

        // List entries that IsNULL reports as null are dropped after the removals.
        m_AttachNodes.RemoveAll((n) => { return n.IsNULL(); });

        UpdateRects();
    }

    void DeleteScreenshot(string _Name)
    {
        // An unknown name only logs an error and changes nothing.
        if (m_Attaches.ContainsKey(_Name))
        {
            m_Attaches.Remove(_Name);
            foreach (UISupportAttach attach in m_AttachNodes)
            {
                if (attach.Title == _Name)
                {
                    attach.Remove();
                }
            }

            m_AttachNodes.RemoveAll((n) => { return n.IsNULL(); });

            UpdateRects();
        }
        else
        {
            Debug.LogError("I don't have image " + _Name + " and can't remove it");
        }

    }

    void AddAttach(string _Path)
    {
        UIProcessing.DestroyInstance();

        string name = Path.GetFileNameWithoutExtension(_Path);
        // The limit is checked again here; Dictionary.Add throws if this name is already a key.
        if (m_Attaches.Count < MAX_IMAGES)
        {
            m_Attaches.Add(name, _Path);
            m_AttachNodes.Add(UISupportAttach.Create(m_ContentNode, "attach", AttachNodeRect(m_AttachNodes.Count), name, DeleteScreenshot));
            UpdateRects();
        }
        else
        {
            Print.LogError("I already have " + MAX_IMAGES + " images!");
        }
    }

    void CancelAttach(string _Error)
    {
        UIProcessing.DestroyInstance();
    }

    /// <summary>
    /// Never reset and shared across all instances.
    /// </summary>
    static int m_AttachID = 0;
}
