using System.Collections;

using UnityEngine;

/// <summary>
/// Base class for UI text field/label combination for player information (for example nickname).
/// </summary>
public abstract class UIPlayerTextField : UINode
{
	/***********************************************************************************************************
	 * CONSTANTS
	 ***********************************************************************************************************/
	// Animation duration when switching between text field and label
	private const float TOGGLE_DURATION = 0.15f;
	
	// Size of edit mode icon
	private const float EDIT_ICON_SIZE = 26f;
	
	/***********************************************************************************************************
	 * MEMBERS
	 ***********************************************************************************************************/
	// Cached instances
	private PlayerInfo	m_Player	= null; // Player to display/change info for
	private bool		m_CanEdit	= false;// Can player be edited?
	private UINode		m_Background= null;	// Background image
	private UITextField	m_TextField	= null;	// Text field for player account editing info
	private UIText		m_Text		= null;	// Label for displaying player non-account editable info
	private UIButton	m_EditButton= null;	// Button that can bring player editing mode (text field)
	
	/***********************************************************************************************************
	 * PROPERTIES
	 ***********************************************************************************************************/
	// Text and placeholder are based on inheritance
	protected abstract string		Text		{ get; } // Text that will be displayed/loaded from/to server
	protected abstract string		Placeholder	{ get; } // Text that will be displayed when there is no text to be displayed
	
	// Visuals are based on inherited class
	protected abstract int		MaxLength	{ get; } // Maximum length of name
	protected abstract UIStyle	TextStyle	{ get; } // Style of text font which affects width of label/field and icon
	
	/***********************************************************************************************************
	 * PROPERTIES																			
	 ***********************************************************************************************************/
	/// <summary>
	/// Gets or sets the player this profile belongs to.
	/// </summary>
	public PlayerInfo Player
	{ 
		get { return m_Player; }
		set	{ if (m_Player == value) { return; }
			  m_Player = value;
			 if (m_Player != null) { UpdateLabel(); }}
	}
	
	/// <summary>
	/// Can this text field be edited by player?
	/// </summary>
	protected bool CanEdit
	{
		// Editing needs all three: a player is set, it is the account player and the subclass
		// asked for editing; any other case shows the read-only label.
		get { return m_Player != null && m_Player.IsAccount && m_CanEdit; }
	}
	
	/// <summary>
	/// Gets the background rectangle.
	/// </summary>
	protected Rect BackgroundRect
	{
		get { return new Rect(0f, 0f, FieldWidth, RectInLCS.height); }
	}
	
	/// <summary>
	/// Gets the text field rectangle.
	/// </summary>
	protected Rect TextFieldRect
	{
		get { return new Rect(0f, 0f, TextWidth, RectInLCS.height); }
	}
	
	/// <summary>
	/// Gets the edit button rectangle.
	/// </summary>
	protected Rect EditButtonRect
	{
		// The icon overlaps the text by 5 pixels, which cancels the padding added in TextWidth,
		// and is centred vertically.
		get { return new Rect(TextWidth - 5f, (RectInLCS.height - EDIT_ICON_SIZE) / 2f, EditWidth, EDIT_ICON_SIZE); }
	}
	
	/// <summary>
	/// Gets or sets the label's text.
	/// </summary>
	protected string LabelText
	{
		get { return CanEdit ? (m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty)
					    	 : (m_Text.IsNotNULL() ? m_Text.Text : string.Empty); }

		// Only the read-only label raises TextChanged here; the editable field raises it through
		// its own event hooked up in Create.
		set { if (CanEdit) { if (m_TextField.IsNotNULL()) { m_TextField.Text = value; } }
			  else if (m_Text.IsNotNULL()) { m_Text.Text = value; TextChanged(value); }}
	}
	
	/// <summary>
	/// Gets or sets the label's alpha.
	/// </summary>
	protected float LabelAlpha
	{
		get { return CanEdit ? (m_TextField.IsNotNULL() ? m_TextField.TextColor.a : 0f)
					    	 : (m_Text.IsNotNULL() ? m_Text.Alpha : 0f); }

		set { if (CanEdit) { if (m_TextField.IsNotNULL()) { Color _Color = m_TextField.TextColor; _Color.a = value; m_TextField.TextColor = _Color; } }
			  else if (m_Text.IsNotNULL()) { m_Text.Alpha = value; }}
	}
	
	/***********************************************************************************************************
	 * UTILITIES																				
	 ***********************************************************************************************************/
	/// <summary>
	/// Gets the field width.
	/// </summary>
	private float FieldWidth 	{ get { return TextWidth + EditWidth; } }
	/// <summary>
	/// With edit enabled and no text, the placeholder sets the width so the empty field still has
	/// room for its hint.
	/// </summary>
	private float TextWidth		{ get { string _Text = CanEdit && string.IsNullOrEmpty(Text) ? Placeholder : Text;
						 			    // Capped so text plus icon never exceed the node width; 5
						 			    // pixels of padding on each side of the text.
						 			    return Mathf.Min(TextStyle.CalcScreenWidth(_Text) + 5f, RectInLCS.width - EditWidth - 5f); } }
	private float EditWidth		{ get { return CanEdit ? EDIT_ICON_SIZE : 0f; } }

	
	/***********************************************************************************************************
	 * CONSTRUCTOR
	 ***********************************************************************************************************/
	/// <summary>
	/// Initializes a new instance of the <see cref="UIPlayerTextField"/> class.
	/// </summary>
	protected UIPlayerTextField() {}

	
	/***********************************************************************************************************
	 * MONO INTERFACE																
	 ***********************************************************************************************************/
	/// <summary>
	/// Update text if the player is not the account player
	/// </summary>
	private void Update()
	{
		// Other players' names can change on the server, so their label is polled every frame; the
		// account player's text is driven by editing.
		if (Player != null && !Player.IsAccount) { UpdateLabel(); }
	}
	
	
	/***********************************************************************************************************
	 * CREATE																					
	 ***********************************************************************************************************/
	/// <summary>
	/// Creates the player text field component.
	/// </summary>
	/// <param name="_Rect">Position on rectangle.</param>
	/// <param name="_Player">Player.</param>
	protected void Create(Rect _Rect, PlayerInfo _Player, bool _CanEdit)
	{
		// Create node
		base.Create(_Rect);
		
		// Cache properties
		m_Player	= _Player;
		// m_CanEdit is stored before CanEdit is read below, because that property depends on it.
		m_CanEdit	= _CanEdit;
		
		// Create background
		m_Background = CreateBackground();
		
		// Create account text editor or label for other players
		if (CanEdit) { m_TextField  = CreateTextField();
			   		   m_TextField.TextChanged			   += TextChanged;
					   m_TextField.EditingStarted			   += EditingStarted;
					   m_TextField.EditingEndedChangesReverted += EditingReverted;
					   m_TextField.EditingEndedChangesConfirmed+= EditingConfirmed;
					   // The edit button starts editing directly, and EditingStarted then switches
					   // the visuals.
					   m_EditButton = CreateEditButton(m_TextField.StartEditing); }
		// Create simple text node
		else { m_Text = CreateText(); }
	}
	
	/// <summary>
	/// Creates the background.
	/// </summary>
	/// <returns>The background.</returns>
	protected virtual UINode CreateBackground()
	{
		UINode _Background = null;
		
		_Background = UIImage.Create(this, "background", BackgroundRect, UIRender.GetStyle("profile_status_bubble"), false);
		_Background.Alpha = 0.5f;
		
		return _Background;
	}
	
	/// <summary>
	/// Creates the text field.
	/// </summary>
	/// <returns>Created field.</returns>
	private UITextField CreateTextField()
	{
		return UITextField.Create(this, "player_field", TextFieldRect, Text, Placeholder, TextStyle, MaxLength, true, UIKeyboardType.Text, true, true);
	}

	/// <summary>
	/// Creates the text.
	/// </summary>
	/// <returns>Created text.</returns>
	private UIText CreateText()
	{
		return UIText.Create(this, "player_field", RectInLCS, Text, TextStyle, false, MaxLength);
	}
	
	/// <summary>
	/// Creates the edit button.
	/// </summary>
	/// <returns>Created button.</returns>
	/// <param name="_Action">Button click action.</param>
	private UIButton CreateEditButton(System.Action _Action)
	{
		UIButton _EditButton = UIButton.Create(this, "edit_button", EditButtonRect, string.Empty,
									  		   UIRender.GetStyle("profile_edit_style"),
									  		   _Action, UIButtonHoverModificator.DarkenColor);
		_EditButton.Alpha = 0.75f;
		
		return _EditButton;
	}
	
	/// <summary>
	/// Updates the label and background rect based on available text.
	/// </summary>
	private void UpdateLabel()
	{
		// Has changed?
		if (LabelText != Text)
		{
			// Setting the text changes TextWidth, so the background is resized after it.
			LabelText = Text;
			
			// Keep background width in settings
			if (m_Background.IsNotNULL())
			{
				m_Background.Rect = new Rect(m_Background.Rect.x, m_Background.Rect.y,
											 FieldWidth, m_Background.Rect.height);
			}
		}
	}
	
	
	/***********************************************************************************************************
	 * TEXT FIELD CALLBACKS																		
	 ***********************************************************************************************************/
	/// <summary>
	/// Triggered when text is changed. Call base's implementation last in inheritance chain.
	/// </summary>
	/// <param name="_Text">Currently displayed/edited text.</param>
	protected virtual void TextChanged(string _Text) {}
	
	/// <summary>
	/// Triggered when edit has begin. Call base's implementation last in inheritance chain.
	/// </summary>
	protected virtual void EditingStarted()			{ Toggle(); }
	
	/// <summary>
	/// Triggered when editing was ended without confirmation. Call base's implementation last in inheritance chain.
	/// </summary>
	/// <param name="_Text">Non-saved text.</param>
	protected virtual void EditingReverted(string _Text)	{ Toggle(false); }
	
	/// <summary>
	/// Triggered when edit was confirmed and text was saved. Call base's implementation last in inheritance chain.
	/// </summary>
	/// <param name="_Text">Saved text.</param>
	protected virtual void EditingConfirmed(string _Text)	{ Toggle(false); }
	
	
	/***********************************************************************************************************
	 * ANIMATIONS																		
	 ***********************************************************************************************************/
	/// <summary>
	/// Toggle visuals into editing or default mode.
	/// </summary>
	/// <param name="_Value">If set to <c>true</c> toggle into editing.</param>
	private void Toggle(bool _Value = true)
	{
		// Text field toggle
		if (m_TextField.IsNotNULL())
		{
			// Always locked into text width; will be unlocked when switching to editation mode
			m_TextField.Rect = new Rect(m_TextField.Rect.x, m_TextField.Rect.y,
										_Value ? RectInLCS.width : TextWidth,
										m_TextField.Rect.height);
		}
		
		// Button toggle
		if (m_EditButton.IsNotNULL() && m_EditButton.gameObject.activeSelf == _Value)
		{
			// Hide button when back in default mode
			if (!_Value) { m_EditButton.Rect = EditButtonRect; }
			m_EditButton.gameObject.SetActive(!_Value);
		}
		
		// Background toggle
		if (m_Background.IsNotNULL())
		{
			// Stops any running resize so two coroutines never fight over the background width.
			StopAllCoroutines();
			StartCoroutine(ToggleRoutine(_Value));
		}
	}
	
	/// <summary>
	/// Routine for toggling fields/labels. Toggle duration stays consistent.
	/// </summary>
	/// <returns>The routine.</returns>
	/// <param name="_Value">If set to <c>true</c> enter edit mode.</param>
	private IEnumerator ToggleRoutine(bool _Value)
	{
		// Initialize source and target values
		float _Source = m_Background.Rect.width;
		// Edit mode uses the full node width; default mode shrinks back to text plus icon.
		float _Target = _Value ? RectInLCS.width : FieldWidth;
		
		// Setup inner parameters
		float _Time = 0f;
		
		// Main cycle; increases field/background width while approaching _Target
		while (_Time < 1f)
		{
			// Update time
			_Time += Time.deltaTime / TOGGLE_DURATION;
			
			// Increase field
			m_Background.Rect = new Rect(m_Background.Rect.x, m_Background.Rect.y,
											 Mathf.Lerp(_Source, _Target, _Time),
											 m_Background.Rect.height);
			
			// Time is normalised: after 0.15 s it passes 1 and the loop ends, and the width is
			// then set exactly to the target.
			yield return null;
		}
		
		// Guarantee that value is _Target
		m_Background.Rect = new Rect(m_Background.Rect.x, m_Background.Rect.y,
									 _Target, m_Background.Rect.height);
	}
}
