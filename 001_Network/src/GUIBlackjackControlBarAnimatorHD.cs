using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out the HD blackjack control bar for its screen modes (chat left, right, centre,
/// mirrored centre, down, open): each kind of control (ButtonType) has a rect in each mode, and
/// changing the mode moves the registered controls there. Opening the chat raises ChatOpened when
/// the layout is in place.
/// </summary>
public class GUIBlackjackControlBarAnimatorHD : UINode
{
	#region Nested types

	/// <summary>The kinds of controls the bar lays out.</summary>
	public enum ButtonType
	{
		ControlButton1,
		ControlButton2,
		ControlButton3,
		ControlButton4,
		RaiseControl,
		MenuButtons,
		Chat,
		LeftMiscButtons,
		RightMiscButtons,
		AutoSplitToggle,
		AutoInsuranceToggle,
		AutoBetToggle,
		CameraAnimationToggle,
		DeferedActionsButtons
	}

	#endregion

	#region Constants

	/// <summary>The size of the raise (bet slider) control.</summary>
	public static readonly Rect RaiseControlSize = new Rect(0f, 0f, 120f, 300f);

	/// <summary>Where the open chat sits.</summary>
	public static readonly Rect ChatRect = new Rect(10f, 60f, 360f, 420f);

	private const float BUTTON = 110f;
	private const float GAP = 10f;
	private const float MISC = 60f;
	private const BlackjackScreenMode FIRST_MODE = BlackjackScreenMode.LeftChat;

	#endregion

	#region Fields

	private readonly Dictionary<ButtonType, List<UINode>> m_Controls = new Dictionary<ButtonType, List<UINode>>();
	private BlackjackScreenMode m_Mode = FIRST_MODE;

	#endregion

	#region Public

	/// <summary>Raised when the chat layout is in place (the chat panel may open).</summary>
	public event Action ChatOpened;

	/// <summary>The current mode.</summary>
	public BlackjackScreenMode CurrentMode { get { return m_Mode; } }

	/// <summary>True while the chat is open: free chat lines need no notification.</summary>
	public bool IgnoreFreeChatNotification { get { return m_Mode == BlackjackScreenMode.OpenChat; } }

	public static GUIBlackjackControlBarAnimatorHD Instantiate(UINode _Bar)
	{
		GUIBlackjackControlBarAnimatorHD animator = UITools.CreateObject<GUIBlackjackControlBarAnimatorHD>(_Bar, "ScreenAnimator");
		animator.Create(_Bar.RectInLCS);
		animator.IgnoreEvents = true;
		return animator;
	}

	/// <summary>Registers _Node as a control of kind _Type (it follows the mode's layout).</summary>
	public void AddControl(ButtonType _Type, UINode _Node)
	{
		if (_Node == null)
			return;
		List<UINode> list;
		if (!m_Controls.TryGetValue(_Type, out list))
		{
			list = new List<UINode>();
			m_Controls[_Type] = list;
		}
		if (!list.Contains(_Node))
			list.Add(_Node);
		Place(_Type, _Node);
	}

	/// <summary>Switches to _Mode and moves the controls; opening the chat raises ChatOpened.</summary>
	public void ChangedMode(BlackjackScreenMode _Mode, bool _Instant = false)
	{
		m_Mode = _Mode;
		foreach (KeyValuePair<ButtonType, List<UINode>> pair in m_Controls)
			foreach (UINode node in pair.Value)
				Place(pair.Key, node);
		if (_Mode == BlackjackScreenMode.OpenChat && ChatOpened != null)
			ChatOpened();
	}

	/// <summary>The rect of controls of kind _Type in the current mode.</summary>
	public Rect GetRectForCurrentMode(ButtonType _Type)
	{
		return GetRect(_Type, m_Mode);
	}

	/// <summary>The rect of controls of kind _Type in mode _Mode.</summary>
	public Rect GetRect(ButtonType _Type, BlackjackScreenMode _Mode)
	{
		Rect r = RectInLCS;
		if (r.width <= 0f || r.height <= 0f)
			r = new Rect(0f, 0f, 1024f, 768f);
		bool chatLeft = _Mode == BlackjackScreenMode.LeftChat || _Mode == BlackjackScreenMode.CenterChatReflect;
		bool open = _Mode == BlackjackScreenMode.OpenChat;
		// The decision buttons sit in a row at the bottom, away from the chat side.
		float rowY = r.yMax - BUTTON - GAP;
		float rowX = chatLeft ? r.xMax - 4f * (BUTTON + GAP) : r.x + GAP;
		if (_Mode == BlackjackScreenMode.CenterChat || _Mode == BlackjackScreenMode.CenterChatReflect || _Mode == BlackjackScreenMode.DownChat)
			rowX = r.x + (r.width - 4f * (BUTTON + GAP)) * 0.5f;
		if (open)
			rowY = r.yMax + GAP;
		// The HD menu bar stays over the table: the top controls stand below it.
		float top = r.y + UIMenuBarHD.ViewHeight + GAP;
		switch (_Type)
		{
			case ButtonType.ControlButton1: return new Rect(rowX, rowY, BUTTON, BUTTON);
			case ButtonType.ControlButton2: return new Rect(rowX + (BUTTON + GAP), rowY, BUTTON, BUTTON);
			case ButtonType.ControlButton3: return new Rect(rowX + 2f * (BUTTON + GAP), rowY, BUTTON, BUTTON);
			case ButtonType.ControlButton4: return new Rect(rowX + 3f * (BUTTON + GAP), rowY, BUTTON, BUTTON);
			case ButtonType.RaiseControl: return RaiseNodeRect(r, _Mode);
			// The stand-up and leave buttons, one under the other.
			case ButtonType.MenuButtons: return new Rect(r.x + GAP, top, 3f * MISC, 2f * MISC);
			case ButtonType.Chat: return chatLeft ? new Rect(r.x + GAP, rowY, 2f * BUTTON, BUTTON) : new Rect(r.xMax - 2f * BUTTON - GAP, rowY, 2f * BUTTON, BUTTON);
			case ButtonType.LeftMiscButtons: return new Rect(r.x + GAP, top + 2f * MISC + GAP, MISC, 3f * MISC);
			case ButtonType.RightMiscButtons: return new Rect(r.xMax - MISC - GAP, top + MISC + GAP, MISC, 3f * MISC);
			// The toggles stand in the deferred actions' node (the bar makes them there), side by side.
			case ButtonType.AutoSplitToggle: return new Rect(0f, 0f, MISC, MISC);
			case ButtonType.AutoInsuranceToggle: return new Rect(MISC, 0f, MISC, MISC);
			case ButtonType.AutoBetToggle: return new Rect(2f * MISC, 0f, MISC, MISC);
			case ButtonType.CameraAnimationToggle: return new Rect(3f * MISC, 0f, MISC, MISC);
			case ButtonType.DeferedActionsButtons: return new Rect(r.xMax - 4f * MISC, top, 4f * MISC, MISC);
		}
		return new Rect(rowX, rowY, BUTTON, BUTTON);
	}

	#endregion

	#region Private

	/// <summary>
	/// The raise control's node lies over the whole bar, its slider above the raise button's slot
	/// (ControlButton3) as the bar made it in the first mode: the node moves as that slot moves.
	/// </summary>
	private Rect RaiseNodeRect(Rect _Bar, BlackjackScreenMode _Mode)
	{
		Rect slot = GetRect(ButtonType.ControlButton3, _Mode);
		Rect made = GetRect(ButtonType.ControlButton3, FIRST_MODE);
		return new Rect(_Bar.x + slot.x - made.x, _Bar.y + slot.y - made.y, _Bar.width, _Bar.height);
	}

	private void Place(ButtonType _Type, UINode _Node)
	{
		if (_Node.IsNULL())
			return;
		Rect target = GetRectForCurrentMode(_Type);
		Rect now = _Node.Rect;
		_Node.Offset = new Vector2(target.x - (now.x - _Node.Offset.x), target.y - (now.y - _Node.Offset.y));
	}

	#endregion
}
