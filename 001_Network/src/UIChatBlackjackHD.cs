using System;
using UnityEngine;

/// <summary>
/// The chat of the HD blackjack table: a chat button while closed (ClosedChat) and the table's
/// chat panel (UIChat) while open. Tapping the button opens it (_OnOpen, or _OnOpenInstant from
/// the keyboard); closing calls _OnClose so the bar restores its layout.
/// </summary>
public class UIChatBlackjackHD : UINode
{
	#region Fields

	private Blackjack m_Table;
	private Rect m_ChatRect;
	private UIChat m_Chat;
	private UINode m_ClosedChat;
	private Action m_OnOpenInstant;
	private Action m_OnClose;
	private Action m_OnOpen;
	private bool m_Open;
	private string m_PendingText;

	#endregion

	#region Public

	public static UIChatBlackjackHD Instantiate(UINode _Group, Blackjack _Table, string _ID, Rect _Rect, Rect _ChatRect, Action _OnOpenInstant, Action _OnClose, Action _OnOpen)
	{
		UIChatBlackjackHD chat = UITools.CreateObject<UIChatBlackjackHD>(_Group, _ID);
		chat.Create(_Rect, _Table, _ChatRect, _OnOpenInstant, _OnClose, _OnOpen);
		return chat;
	}

	/// <summary>The chat button shown while the chat is closed.</summary>
	public UINode ClosedChat { get { return m_ClosedChat; } }

	/// <summary>The open chat panel, or null.</summary>
	public UIChat Chat { get { return m_Chat; } }

	/// <summary>Opens (creates the panel) or closes the chat.</summary>
	public bool Open
	{
		get { return m_Open; }
		set
		{
			if (m_Open == value)
				return;
			m_Open = value;
			if (m_Open)
				ShowPanel();
			else
				HidePanel();
		}
	}

	/// <summary>The text typed into the chat (kept until the panel opens).</summary>
	public void SetText(string _Text)
	{
		if (_Text == null)
			return;
		m_PendingText = _Text;
		if (m_Chat.IsNotNULL())
			m_Chat.SetText(_Text);
	}

	#endregion

	#region Private

	private void Create(Rect _Rect, Blackjack _Table, Rect _ChatRect, Action _OnOpenInstant, Action _OnClose, Action _OnOpen)
	{
		base.Create(_Rect);
		m_Table = _Table;
		m_ChatRect = _ChatRect;
		m_OnOpenInstant = _OnOpenInstant;
		m_OnClose = _OnClose;
		m_OnOpen = _OnOpen;
		m_ClosedChat = UIButton.Create(this, "chat_button", new Rect(RectInLCS.x + 10f, RectInLCS.yMax - 120f, 220f, 110f), Language.Get("CHAT"), UIRender.GetStyle("blackjack_chat_button_hd"), () =>
		{
			if (m_OnOpen != null)
				m_OnOpen();
		}, UIButtonHoverModificator.DarkeningEffect);
	}

	private void ShowPanel()
	{
		if (m_Chat.IsNULL())
		{
			m_Chat = UIChat.Create(this, "chat_panel", m_ChatRect, m_Table, 10f, null, () => m_Open, _Closed =>
			{
				Open = false;
			}, true, false);
		}
		m_Chat.gameObject.SetActive(true);
		if (m_PendingText != null)
			m_Chat.SetText(m_PendingText);
		if (m_ClosedChat.IsNotNULL())
			m_ClosedChat.gameObject.SetActive(false);
	}

	private void HidePanel()
	{
		if (m_Chat.IsNotNULL())
			m_Chat.gameObject.SetActive(false);
		if (m_ClosedChat.IsNotNULL())
			m_ClosedChat.gameObject.SetActive(true);
		m_PendingText = null;
		if (m_OnClose != null)
			m_OnClose();
	}

	#endregion
}
