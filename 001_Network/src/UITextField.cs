using System;
using UnityEngine;

/// <summary>
/// An editable text field. A tap starts editing (the field takes the focus); typed text goes to the
/// focused field (UIRender.HostType, or Input events that carry text); Return confirms, Escape
/// reverts, Tab asks to switch to the next field, Backspace deletes the last character. Editing
/// that ends otherwise (another field or a touch elsewhere) ends unconfirmed and keeps the text.
/// </summary>
[AddComponentMenu("UI/Text Field")]
public class UITextField : UINode
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private static UITextField s_Focused = null;

	private string m_Text = string.Empty;
	private string m_TextOnStart = string.Empty;
	private string m_Placeholder = string.Empty;
	private UIStyle m_TextStyle = UIStyle.none;
	private int m_MaxLength = 255;
	private UIKeyboardType m_KeyboardType = UIKeyboardType.Text;
	private bool m_Editing = false;
	private bool m_Pressed = false;
	private Color m_TextColor = Color.white;
	private UILabel m_Label = null;
	private UIButton m_ClearButton = null;

	/// <summary>Called with the new text after each change.</summary>
	public event Action<string> TextChanged;
	/// <summary>Called when the keyboard rect changes while editing.</summary>
	public event Action<Rect> KeyboardRectChanged;
	/// <summary>Called with the text when editing ends with Return (confirmed).</summary>
	public event Action<string> EditingEndedChangesConfirmed;
	/// <summary>Called with the text when editing ends unconfirmed (Escape puts back the text of the start first).</summary>
	public event Action<string> EditingEndedChangesReverted;
	/// <summary>Called when Tab asks to move to the next field.</summary>
	public event Action ControlSwitchRequested;
	/// <summary>Called when editing starts.</summary>
	public event Action EditingStarted;

	/// <summary>Editing does not stop when another node takes the focus.</summary>
	public bool DontCheckFocus { get; set; }

	#endregion
	// -------------------------------------------------------------------------
	#region Create
	// -------------------------------------------------------------------------

	public static UITextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength = 255, bool _ClearButton = true, UIKeyboardType _KeyboardType = UIKeyboardType.Text, bool _HideInput = true, bool _Multiline = false)
	{
		UITextField field = UITools.CreateObject<UITextField>(_Group, _ID);
		field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _ClearButton, _KeyboardType);
		return field;
	}

	/// <summary>Sets the field up.</summary>
	public void Create(Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _ClearButton, UIKeyboardType _KeyboardType)
	{
		base.Create(_Rect);
		m_TextStyle = _Style ?? UIStyle.none;
		m_Placeholder = _Placeholder ?? string.Empty;
		m_MaxLength = _MaxLength <= 0 ? int.MaxValue : _MaxLength;
		m_KeyboardType = _KeyboardType;
		m_TextColor = m_TextStyle.FontColor;
		m_Text = Cut(_Text ?? string.Empty);
		m_Label = UILabel.Create(this, "text", m_TextStyle.Padding.Remove(RectInLCS), ShownText, m_TextStyle, false);
		if (_ClearButton)
		{
			float size = RectInLCS.height;
			m_ClearButton = UIButton.Create(this, "clear", new Rect(RectInLCS.xMax - size, RectInLCS.y, size, size), string.Empty, UIRender.GetStyle("textfield_clear"), delegate { SetText(string.Empty, true); });
			m_ClearButton.Condition = false;
			m_ClearButton.Disable();
		}
		UpdateLabel();
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Properties
	// -------------------------------------------------------------------------

	/// <summary>The field being edited (the one typed text goes to), or null.</summary>
	public static UITextField Focused { get { return s_Focused.IsNotNULL() ? s_Focused : null; } }

	/// <summary>Some field is being edited.</summary>
	public static bool IsAnyTextfieldFocused { get { return Focused != null; } }

	/// <summary>The text (setting it does not report a change).</summary>
	public string Text
	{
		get { return m_Text; }
		set { SetText(value, false); }
	}

	/// <summary>The text shown when the field is empty.</summary>
	public string Placeholder
	{
		get { return m_Placeholder; }
		set { m_Placeholder = value ?? string.Empty; UpdateLabel(); }
	}

	/// <summary>The style of the text.</summary>
	public UIStyle TextStyle { get { return m_TextStyle; } }

	/// <summary>The colour of the text.</summary>
	public Color TextColor
	{
		get { return m_TextColor; }
		set { m_TextColor = value; if (m_Label.IsNotNULL()) m_Label.Color = value; }
	}

	/// <summary>The kind of keyboard the field asks for.</summary>
	public UIKeyboardType KeyboardType { get { return m_KeyboardType; } }

	/// <summary>The field is being edited.</summary>
	public bool IsEditing { get { return m_Editing; } }

	/// <summary>The button that clears the text (null when the field has none).</summary>
	public UIButton ClearButton { get { return m_ClearButton; } }

	/// <summary>The text as shown (a password field hides it).</summary>
	protected virtual string ShownText { get { return m_Text; } }

	/// <summary>The text label shows the text (or the placeholder); the field itself shows the editing mark.</summary>
	public override string DisplayText { get { return m_Editing ? "[editing]" : string.Empty; } }

	#endregion
	// -------------------------------------------------------------------------
	#region Editing
	// -------------------------------------------------------------------------

	/// <summary>Starts editing: the field takes the focus (another edited field stops, unconfirmed, as UIKeyboard.Show does).</summary>
	public void StartEditing()
	{
		if (m_Editing) return;
		if (s_Focused.IsNotNULL() && !ReferenceEquals(s_Focused, this)) s_Focused.StopEditing(false);
		s_Focused = this;
		m_Editing = true;
		m_TextOnStart = m_Text;
		UIRender.FocusControl = UniqueID;
		UpdateLabel();
		if (EditingStarted != null) EditingStarted();
	}

	/// <summary>Stops editing, keeping the text (UIMessageTextField sends it after StopEditing(false)); _Confirm tells which event goes out.</summary>
	public void StopEditing(bool _Confirm)
	{
		if (!EndEditing()) return;
		UpdateLabel();
		if (_Confirm)
		{
			if (EditingEndedChangesConfirmed != null) EditingEndedChangesConfirmed(m_Text);
		}
		else if (EditingEndedChangesReverted != null) EditingEndedChangesReverted(m_Text);
	}

	/// <summary>Escape: the text goes back to the text at the start, and editing stops unconfirmed.</summary>
	private void Revert()
	{
		if (m_Editing) SetText(m_TextOnStart, true);
		StopEditing(false);
	}

	/// <summary>The keyboard reports new text; returns the text the field took (cut to the maximum length).</summary>
	public string OnTextChanged(string _Text)
	{
		SetText(_Text, true);
		return m_Text;
	}

	/// <summary>The keyboard reports a special key.</summary>
	/// <remarks>UIKeyboard.SpecialKey: Enter 0, Escape 1, Tab 2.</remarks>
	public void OnSpecialKeyEntered(Enum _Key)
	{
		switch (Convert.ToInt32(_Key))
		{
			case 0: StopEditing(true); break;
			case 1: Revert(); break;
			case 2: RequestSwitch(); break;
		}
	}

	/// <summary>The keyboard rect changed.</summary>
	public void OnKeyboardRectChanged(Rect _Rect)
	{
		if (KeyboardRectChanged != null) KeyboardRectChanged(_Rect);
	}

	private void RequestSwitch()
	{
		if (ControlSwitchRequested == null) return;
		StopEditing(true);
		ControlSwitchRequested();
	}

	private void SetText(string _Text, bool _Report)
	{
		string text = Cut(_Text ?? string.Empty);
		bool changed = text != m_Text;
		m_Text = text;
		UpdateLabel();
		if (changed && _Report && TextChanged != null) TextChanged(m_Text);
	}

	private string Cut(string _Text)
	{
		return _Text.Length > m_MaxLength ? _Text.Substring(0, m_MaxLength) : _Text;
	}

	private void UpdateLabel()
	{
		if (m_Label.IsNotNULL()) m_Label.Text = string.IsNullOrEmpty(m_Text) ? m_Placeholder : ShownText;
		if (m_ClearButton.IsNotNULL())
		{
			bool show = m_Editing && !string.IsNullOrEmpty(m_Text);
			m_ClearButton.Condition = show;
			if (show) m_ClearButton.Enable(); else m_ClearButton.Disable();
		}
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Events
	// -------------------------------------------------------------------------

	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.Input; } }

	public override void OnProcessEvent(UIEvent _Event)
	{
		if (this.IsNULL()) return;
		// The clear button gets the event first.
		base.OnProcessEvent(_Event);
		switch (_Event.Type)
		{
			case UIEventType.TouchDown:
				if (HitTest(_Event.Position))
				{
					m_Pressed = true;
					SetHotControlAndFocusControl();
					UseEvent(_Event);
				}
				else if (m_Editing && !DontCheckFocus)
				{
					// A touch elsewhere ends editing unconfirmed (a form's confirm would run its submit).
					StopEditing(false);
				}
				break;

			case UIEventType.TouchUp:
				if (m_Pressed)
				{
					m_Pressed = false;
					if (UIRender.HotControl == UniqueID) UIRender.HotControl = 0;
					if (HitTest(_Event.Position)) StartEditing();
					UseEvent(_Event);
				}
				break;

			case UIEventType.Input:
				if (!m_Editing) break;
				if (!string.IsNullOrEmpty(_Event.Text))
				{
					SetText(m_Text + _Event.Text, true);
					UseEvent(_Event);
				}
				else if (_Event.KeyCode == KeyCode.Return || _Event.KeyCode == KeyCode.KeypadEnter)
				{
					UseEvent(_Event);
					StopEditing(true);
				}
				else if (_Event.KeyCode == KeyCode.Escape)
				{
					UseEvent(_Event);
					Revert();
				}
				else if (_Event.KeyCode == KeyCode.Tab)
				{
					UseEvent(_Event);
					RequestSwitch();
				}
				else if (_Event.KeyCode == KeyCode.Backspace)
				{
					if (m_Text.Length > 0) SetText(m_Text.Substring(0, m_Text.Length - 1), true);
					UseEvent(_Event);
				}
				break;
		}
	}

	/// <summary>Leaves editing and the focus; false when the field was not editing.</summary>
	private bool EndEditing()
	{
		if (!m_Editing) return false;
		m_Editing = false;
		if (ReferenceEquals(s_Focused, this)) s_Focused = null;
		if (UIRender.FocusControl == UniqueID) UIRender.FocusControl = 0;
		return true;
	}

	/// <summary>A field that goes away (its screen replaced) leaves editing without the confirm: that is the player's own (a form's submit).</summary>
	protected override void DoDisable()
	{
		base.DoDisable();
		EndEditing();
	}

	protected override void DoDestroy()
	{
		if (ReferenceEquals(s_Focused, this)) s_Focused = null;
		base.DoDestroy();
	}

	#endregion
}
