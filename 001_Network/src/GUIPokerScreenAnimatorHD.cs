using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The layout of the HD poker screen: where each screen button (actions, chat, menu, collections,
/// block, layout, screenshot, combinations) stands in each screen mode of the table, and the move
/// of the buttons to their new places when the mode changes. The bars and screens create the
/// buttons at ButtonCurrentModeRect and hand them over in Buttons.
/// </summary>
public class GUIPokerScreenAnimatorHD : UINode
{
	#region Nested types

	/// <summary>The buttons of the screen.</summary>
	public enum ButtonType { Fold, CheckFold, Check, Call, CallAny, Raise, Block, Chat, Collections, Combination, CombinationPanel, Layout, MainMenu, Screenshot }

	/// <summary>The buttons by type; a type with no button gives null.</summary>
	public class ButtonTable : Dictionary<ButtonType, UINode>
	{
		public new UINode this[ButtonType _Type]
		{
			get
			{
				UINode node;
				return TryGetValue(_Type, out node) ? node : null;
			}
			set
			{
				if (value == null)
					Remove(_Type);
				else
					base[_Type] = value;
			}
		}
	}

	#endregion

	#region Constants

	private const float MOVE_TIME = 0.25f;
	private const float ACTION_WIDTH = 150f;
	private const float ACTION_HEIGHT = 60f;
	private const float ACTION_GAP = 8f;
	private const float SMALL_BUTTON = 64f;
	private const float MARGIN = 12f;
	private const float CHAT_PANEL_WIDTH = 360f;

	#endregion

	#region Fields

	private readonly ButtonTable m_Buttons = new ButtonTable();
	private PokerBase m_Table;
	private PokerBase.ScreenModeType m_Mode;
	private Coroutine m_Move;
	private readonly HashSet<ButtonType> m_HiddenByLayout = new HashSet<ButtonType>();

	#endregion

	#region Properties

	/// <summary>The buttons handed over by the screens.</summary>
	public ButtonTable Buttons { get { return m_Buttons; } }

	/// <summary>The height of the on-screen keyboard (0 when closed); the layout keeps above it.</summary>
	public float KeyboardHeight { get; set; }

	/// <summary>In the chat modes the chat is open, so free chat lines need no bubble.</summary>
	public bool IgnoreFreeChatNotification
	{
		get
		{
			return m_Mode == PokerBase.ScreenModeType.LeftChat || m_Mode == PokerBase.ScreenModeType.RightChat || m_Mode == PokerBase.ScreenModeType.DownChat;
		}
	}

	/// <summary>The mode the buttons are laid out for.</summary>
	public PokerBase.ScreenModeType Mode { get { return m_Mode; } }

	#endregion

	#region Creation

	/// <summary>Makes the layout of that table; it follows the table's screen mode.</summary>
	public static GUIPokerScreenAnimatorHD Create(PokerBase _Table)
	{
		GUIPokerScreenAnimatorHD animator = UITools.CreateObject<GUIPokerScreenAnimatorHD>(_Table, "GUIPokerScreenAnimatorHD");
		animator.Create(new Rect(0f, 0f, 0f, 0f));
		animator.IgnoreEvents = true;
		// The board's parts are laid out about its centre (seats, table, cards, pot), which its HD scale keeps in place.
		_Table.Board.CentreOrigin();
		animator.m_Table = _Table;
		animator.m_Mode = _Table.ScreenMode;
		_Table.ScreenModeChanged += animator.OnScreenModeChanged;
		return animator;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (m_Table.IsNotNULL())
			m_Table.ScreenModeChanged -= OnScreenModeChanged;
	}

	#endregion

	#region Layout

	/// <summary>Where the button stands in the current mode; null when the mode has no place for it.</summary>
	public Rect? ButtonCurrentModeRect(ButtonType _Type)
	{
		return ButtonRect(_Type, m_Mode);
	}

	/// <summary>Where the button stands in that mode; null when the mode has no place for it.</summary>
	public Rect? ButtonRect(ButtonType _Type, PokerBase.ScreenModeType _Mode)
	{
		float width = UICamera.width;
		float height = UICamera.height - KeyboardHeight;

		float left = _Mode == PokerBase.ScreenModeType.LeftChat ? CHAT_PANEL_WIDTH : 0f;
		float right = _Mode == PokerBase.ScreenModeType.RightChat ? width - CHAT_PANEL_WIDTH : width;
		// The HD menu bar stays over the table: the top buttons stand below it.
		float top = UIMenuBarHD.ViewHeight + MARGIN;

		int slot = ActionSlot(_Type);
		if (slot >= 0)
		{
			// The action buttons stand in a row of three over a row of three: fold, check/fold,
			// check on top; call, call any, raise below. Call and check share a place, as do call
			// any and check/fold, because only one of each pair is shown at a time.
			int column = slot % 3;
			int row = slot / 3;
			float rowWidth = 3f * ACTION_WIDTH + 2f * ACTION_GAP;
			float x0;
			switch (_Mode)
			{
				case PokerBase.ScreenModeType.Left:
				case PokerBase.ScreenModeType.LeftChat:
					x0 = left + MARGIN;
					break;
				case PokerBase.ScreenModeType.DownCenter:
				case PokerBase.ScreenModeType.DownChat:
					x0 = (left + right - rowWidth) / 2f;
					break;
				default:
					x0 = right - MARGIN - rowWidth;
					break;
			}
			float y0 = height - MARGIN - 2f * ACTION_HEIGHT - ACTION_GAP - (_Mode == PokerBase.ScreenModeType.DownChat ? 200f : 0f);
			return new Rect(x0 + column * (ACTION_WIDTH + ACTION_GAP), y0 + row * (ACTION_HEIGHT + ACTION_GAP), ACTION_WIDTH, ACTION_HEIGHT);
		}

		switch (_Type)
		{
			case ButtonType.MainMenu:
				return new Rect(left + MARGIN, top, SMALL_BUTTON, SMALL_BUTTON);
			case ButtonType.Chat:
				// The chat is a panel (its lines over its text field and send button): in the chat modes
				// the column the actions leave free (down: the strip under them), up to the keyboard;
				// else a strip at the bottom, away from the actions.
				if (_Mode == PokerBase.ScreenModeType.LeftChat || _Mode == PokerBase.ScreenModeType.RightChat)
					return new Rect((_Mode == PokerBase.ScreenModeType.LeftChat ? 0f : right) + MARGIN, top, CHAT_PANEL_WIDTH - 2f * MARGIN, height - top - MARGIN);
				if (_Mode == PokerBase.ScreenModeType.DownChat)
					return new Rect(MARGIN, height - 200f, width - 2f * MARGIN, 200f - MARGIN);
				float chatHeight = 2f * ACTION_HEIGHT + ACTION_GAP;
				return new Rect(_Mode == PokerBase.ScreenModeType.Left ? width - MARGIN - CHAT_PANEL_WIDTH : MARGIN, height - MARGIN - chatHeight, CHAT_PANEL_WIDTH, chatHeight);
			case ButtonType.Collections:
				return new Rect(right - MARGIN - SMALL_BUTTON, top, SMALL_BUTTON, SMALL_BUTTON);
			case ButtonType.Screenshot:
				return new Rect(right - MARGIN - SMALL_BUTTON, top + (SMALL_BUTTON + ACTION_GAP), SMALL_BUTTON, SMALL_BUTTON);
			case ButtonType.Layout:
				return new Rect(right - MARGIN - SMALL_BUTTON, top + 2f * (SMALL_BUTTON + ACTION_GAP), SMALL_BUTTON, SMALL_BUTTON);
			case ButtonType.Block:
				return new Rect(right - MARGIN - SMALL_BUTTON, top + 3f * (SMALL_BUTTON + ACTION_GAP), SMALL_BUTTON, SMALL_BUTTON);
			case ButtonType.Combination:
				return new Rect(left + MARGIN + SMALL_BUTTON + ACTION_GAP, top, SMALL_BUTTON, SMALL_BUTTON);
			case ButtonType.CombinationPanel:
				return new Rect(left + MARGIN, top + SMALL_BUTTON + ACTION_GAP, 520f, Mathf.Min(680f, height - top - MARGIN - SMALL_BUTTON));
		}
		return null;
	}

	private static int ActionSlot(ButtonType _Type)
	{
		switch (_Type)
		{
			case ButtonType.Fold: return 0;
			case ButtonType.CheckFold: return 1;
			case ButtonType.CallAny: return 1;
			case ButtonType.Check: return 2;
			case ButtonType.Call: return 5;
			case ButtonType.Raise: return 4;
			default: return -1;
		}
	}

	private void OnScreenModeChanged()
	{
		if (m_Table.IsNULL())
			return;
		m_Mode = m_Table.ScreenMode;

		if (m_Move != null)
			StopCoroutine(m_Move);
		m_Move = null;
		if (gameObject.activeInHierarchy)
			m_Move = StartCoroutine(MoveButtons());
		else
			PlaceButtons(1f, null);
	}

	private IEnumerator MoveButtons()
	{
		Dictionary<ButtonType, Rect> from = new Dictionary<ButtonType, Rect>();
		foreach (KeyValuePair<ButtonType, UINode> pair in m_Buttons)
		{
			if (pair.Value.IsNotNULL())
				from[pair.Key] = pair.Value.Rect;
		}

		float start = Time.time;
		while (Time.time - start < MOVE_TIME)
		{
			PlaceButtons(Mathf.SmoothStep(0f, 1f, (Time.time - start) / MOVE_TIME), from);
			yield return null;
		}
		PlaceButtons(1f, from);
		m_Move = null;
	}

	private void PlaceButtons(float _T, Dictionary<ButtonType, Rect> _From)
	{
		foreach (KeyValuePair<ButtonType, UINode> pair in new List<KeyValuePair<ButtonType, UINode>>(m_Buttons))
		{
			UINode button = pair.Value;
			if (button.IsNULL())
				continue;

			// A button with no place in the mode is hidden, and shown again when a mode has one;
			// buttons the bars hid themselves stay as they are.
			Rect? target = ButtonCurrentModeRect(pair.Key);
			if (!target.HasValue)
			{
				if (button.gameObject.activeSelf)
				{
					button.gameObject.SetActive(false);
					m_HiddenByLayout.Add(pair.Key);
				}
				continue;
			}
			if (m_HiddenByLayout.Remove(pair.Key))
				button.gameObject.SetActive(true);

			Rect start;
			if (_From == null || !_From.TryGetValue(pair.Key, out start))
				start = target.Value;
			Rect end = target.Value;
			button.Rect = new Rect(
				Mathf.Lerp(start.x, end.x, _T), Mathf.Lerp(start.y, end.y, _T),
				Mathf.Lerp(start.width, end.width, _T), Mathf.Lerp(start.height, end.height, _T));
		}
	}

	#endregion
}
