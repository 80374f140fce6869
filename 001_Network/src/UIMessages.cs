using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network.Packets;

/// <summary>
/// The messages page of the signals window: the player's conversations on the left (newest first,
/// with their unread counts), the messages of the chosen one on the right and a field to answer
/// below them. "New message" picks a friend (UIDialogCreateThread); a player given on creation gets
/// his conversation opened (or started). Threads come from GETMESSAGETHREADS; messages arriving
/// while the page is open reload it. While the page is shown (OnShow) messages count as read and
/// the tables pop no message button (Enabled).
/// </summary>
public class UIMessages : UINode
{
	#region Constants

	private const float LIST_WIDTH_PART = 0.35f;
	private const float ROW_HEIGHT = 75f;
	private const float MESSAGE_HEIGHT = 90f;
	private const float FIELD_HEIGHT = 70f;
	private const float BUTTON_HEIGHT = 60f;

	#endregion

	#region Fields

	private static int m_ShownCount;

	private Action m_Close;
	private PlayerInfo m_Player;
	private bool m_Shown;
	private List<MessageThread> m_Threads = new List<MessageThread>();
	private MessageThread m_Current;
	private UINode m_ListNode;
	private UINode m_ThreadNode;
	private UIMessageTextField m_TextField;

	#endregion

	#region Static

	/// <summary>A messages page is on screen now.</summary>
	public static bool Enabled
	{
		get { return m_ShownCount > 0; }
	}

	/// <summary>The messages the player has not read (the message events of the log).</summary>
	public static int GetUnreadCount()
	{
		if (EventManager.instance == null)
			return 0;
		EventManager.EventGroup group;
		return EventManager.instance.History.TryGetValue(ServerEventType.Message, out group) && group != null ? group.Unread : 0;
	}

	public static UIMessages Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Action _Close)
	{
		UIMessages node = UITools.CreateObject<UIMessages>(_Group, _ID);
		node.Create(_Rect, _Player, _Close);
		return node;
	}

	#endregion

	#region Public

	public void Create(Rect _Rect, PlayerInfo _Player, Action _Close)
	{
		base.Create(_Rect);
		m_Player = _Player;
		m_Close = _Close;

		float listWidth = RectInLCS.width * LIST_WIDTH_PART;
		UIButton.Create(this, "button_new_thread", new Rect(10f, 10f, listWidth - 20f, BUTTON_HEIGHT),
			Language.Get("MESSAGES_NEW_MESSAGE_BUTTON"), UIContentButton.ButtonType.NeutralRadial.ToStyle(),
			() => UIDialogCreateThread.Instantiate(OpenThreadWith));
		m_ListNode = UINode.Create(this, "threads", new Rect(0f, BUTTON_HEIGHT + 20f, listWidth, RectInLCS.height - BUTTON_HEIGHT - 20f));
		m_ThreadNode = UINode.Create(this, "thread", new Rect(listWidth, 0f, RectInLCS.width - listWidth, RectInLCS.height - FIELD_HEIGHT));
		// The field fills a node at its place, as it takes its own rect (RectInLCS) for its area.
		UINode fieldNode = UINode.Create(this, "field", new Rect(listWidth, RectInLCS.height - FIELD_HEIGHT, RectInLCS.width - listWidth, FIELD_HEIGHT));
		m_TextField = UIMessageTextField.Create(fieldNode, "text_field", fieldNode.RectInLCS,
			string.Empty, 118, "messages_send_button", Send, false);

		EventSink.MessageEnqueue += OnMessageEnqueue;
		Reload();
	}

	/// <summary>The page came on screen: what it shows counts as read.</summary>
	public void OnShow()
	{
		if (!m_Shown)
		{
			m_Shown = true;
			m_ShownCount++;
		}
		MarkRead();
	}

	/// <summary>The page left the screen.</summary>
	public void OnHide()
	{
		if (m_Shown)
		{
			m_Shown = false;
			m_ShownCount--;
		}
	}

	#endregion

	#region UINode

	protected override void DoDestroy()
	{
		base.DoDestroy();
		OnHide();
		EventSink.MessageEnqueue -= OnMessageEnqueue;
	}

	#endregion

	#region Private

	private void OnMessageEnqueue(MessageReceiveEventArgs _Args)
	{
		Reload();
	}

	/// <summary>Asks the server for the threads and shows them.</summary>
	private void Reload()
	{
		if (GameClient.instance == null)
			return;
		GameClient.instance.Send(new GetMessageThreads(OnThreads, (_Error) => Print.LogError("GETMESSAGETHREADS: " + _Error)));
	}

	private void OnThreads(MessageThread[] _Threads)
	{
		if (this.IsNULL())
			return;

		ulong currentID = m_Current != null ? m_Current.ID : 0UL;
		m_Threads = (_Threads ?? new MessageThread[0]).Where(t => t != null).OrderByDescending(t => t.Date).ToList();
		m_Current = m_Threads.FirstOrDefault(t => t.ID == currentID && currentID != 0UL);

		if (m_Player != null)
		{
			// A player given on creation gets his conversation opened once.
			OpenThreadWith(m_Player);
			m_Player = null;
			return;
		}
		if (m_Current == null && m_Threads.Count > 0)
			m_Current = m_Threads[0];
		ShowThreads();
		ShowCurrent();
	}

	/// <summary>Opens the conversation with a player, or a new empty one.</summary>
	private void OpenThreadWith(PlayerInfo _Player)
	{
		if (_Player == null)
			return;
		m_Current = m_Threads.FirstOrDefault(t => t.PlayerID == _Player.ID);
		if (m_Current == null)
		{
			m_Current = new MessageThread(0UL, _Player.ID, _Player);
			m_Threads.Insert(0, m_Current);
		}
		ShowThreads();
		ShowCurrent();
	}

	private void ShowThreads()
	{
		m_ListNode.RemoveAllNodes();
		float y = 0f;
		UIStyle style = UIRender.GetStyle("table_cell_dark_lite");
		foreach (MessageThread thread in m_Threads)
		{
			MessageThread item = thread;
			string name = item.Player != null ? item.Player.Nick : item.PlayerID.ToString();
			if (item.UnreadCount > 0)
				name = string.Format("{0} ({1})", name, item.UnreadCount);
			UIButton.Create(m_ListNode, "thread_" + item.PlayerID, new Rect(0f, y, m_ListNode.RectInLCS.width, ROW_HEIGHT), name, style,
				() => { m_Current = item; ShowCurrent(); });
			y += ROW_HEIGHT;
		}
	}

	/// <summary>Shows the messages of the chosen thread, the newest at the bottom.</summary>
	private void ShowCurrent()
	{
		m_ThreadNode.RemoveAllNodes();
		if (m_Current == null)
		{
			UIText.Create(m_ThreadNode, "empty", new Rect(0f, 0f, m_ThreadNode.RectInLCS.width, m_ThreadNode.RectInLCS.height), Language.Get("MESSAGES_NO_MESSAGES"));
			return;
		}

		List<Message> messages = m_Current.Messages.Where(m => !m.Deleted).ToList();
		int fit = Mathf.Max(1, (int)(m_ThreadNode.RectInLCS.height / MESSAGE_HEIGHT));
		float y = 0f;
		foreach (Message message in messages.Skip(Mathf.Max(0, messages.Count - fit)))
		{
			UIMessageView.Create(m_ThreadNode, "message_" + message.ID, new Rect(0f, y, m_ThreadNode.RectInLCS.width, MESSAGE_HEIGHT), message);
			y += MESSAGE_HEIGHT;
		}
		MarkRead();
	}

	/// <summary>While the page is shown, the open thread and the message events count as read.</summary>
	private void MarkRead()
	{
		if (!m_Shown)
			return;
		if (m_Current != null)
			m_Current.MarkRead();
		if (EventManager.instance != null && GetUnreadCount() > 0)
			EventManager.instance.ReadAndRemoveEvents<MessageReceiveEventArgs>(ServerEventType.Message, false, null);
	}

	/// <summary>Posts the text to the open thread (or to its player when the thread is new).</summary>
	private void Send(string _Text)
	{
		if (m_Current == null || string.IsNullOrEmpty(_Text) || GameClient.instance == null)
			return;
		PostMessage packet = m_Current.ID != 0UL
			? new PostMessage(null, m_Current.ID, _Text)
			: new PostMessage(m_Current.PlayerID, null, _Text);
		m_Current.AddMessage(new Message(0UL, Account.instance != null ? Account.instance.ID : 0UL, _Text, DateTime.UtcNow));
		GameClient.instance.Send(packet);
		ShowCurrent();
		Invoke("Reload", 1f);
	}

	#endregion
}
