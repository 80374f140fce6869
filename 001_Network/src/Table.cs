using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every game table view (poker, roulette, blackjack): the session it plays, the players
/// seated, the chat history and the pending chat bubbles, muting, the sound store and the way back
/// to the menu. A table is a multiview node, so it lives in a slot of the MultiviewManager.
/// </summary>
public abstract class Table : MultiviewNode
{
	#region Nested types

	/// <summary>
	/// The engine's clock, the default time source of a table (a replay plays on its own clock).
	/// </summary>
	private class EngineTimeProvider : ITimeProvider
	{
		public float deltaTime { get { return Time.deltaTime; } }
		public float time { get { return Time.time; } }

		public IEnumerator WaitForNewFrame()
		{
			yield return null;
		}

		public IEnumerator WaitForSeconds(float _Duration)
		{
			yield return new WaitForSeconds(_Duration);
		}
	}

	#endregion

	#region Constants

	/// <summary>Chat entries kept in the history of a table.</summary>
	public const int MAX_CHAT_HISTORY = 100;

	/// <summary>Seconds between two looks at the queue of chat bubbles.</summary>
	private const float LOAD_MESSAGE_PERIOD = 0.5f;

	#endregion

	#region Fields

	private static readonly ITimeProvider s_EngineTime = new EngineTimeProvider();

	private readonly List<PlayerBase> m_Players = new List<PlayerBase>();
	private readonly List<ChatEntity> m_ChatHistory = new List<ChatEntity>();
	private readonly List<ChatText> m_ChatQueue = new List<ChatText>();
	private float m_NextLoadMessageTime;
	private bool m_Quitting;
	private bool m_Detached;
	private SoundStore m_SoundStore;

	#endregion

	#region Events

	/// <summary>Raised with each entry added to the chat history.</summary>
	public event Action<ChatEntity> ChatHistoryUpdated;

	/// <summary>Raised when a player is seated at the table.</summary>
	public event Action<PlayerBase> PlayerAdded;

	/// <summary>Raised when a player leaves the table.</summary>
	public event Action<PlayerBase> PlayerRemoved;

	#endregion

	#region Properties

	/// <summary>The session played at this table (table info, spectate flag, way back).</summary>
	public Session Session { get; protected set; }

	/// <summary>The players seated at the table.</summary>
	public List<PlayerBase> Players { get { return m_Players; } }

	/// <summary>The chat entries of this table, oldest first.</summary>
	public List<ChatEntity> ChatHistory { get { return m_ChatHistory; } }

	/// <summary>The clock the table animates with; the engine's unless a replay overrides it.</summary>
	public virtual ITimeProvider TimeProvider { get { return s_EngineTime; } }

	/// <summary>True for a tutorial table (no server behind it).</summary>
	public virtual bool IsTutorial { get { return false; } }

	/// <summary>True for a table that plays a recorded hand back.</summary>
	public virtual bool Replay { get { return false; } }

	/// <summary>The chat of every player is muted.</summary>
	public bool AllMuted { get; set; }

	/// <summary>The chat of the spectators is muted.</summary>
	public bool ObserversMuted { get; set; }

	/// <summary>The dealer's messages are muted.</summary>
	public bool DealerMuted { get; set; }

	/// <summary>
	/// The sound effects of the table. A table whose store prefab could not be loaded gets a plain
	/// store on a child object, which plays the sounds found under Resources/Sounds.
	/// </summary>
	public SoundStore SoundStore
	{
		get
		{
			if (m_SoundStore == null && !Destroying)
			{
				GameObject storeObject = new GameObject("SoundStore");
				storeObject.transform.parent = transform;
				m_SoundStore = storeObject.AddComponent<SoundStore>();
				m_SoundStore.Initialize();
			}
			return m_SoundStore;
		}
		protected set
		{
			m_SoundStore = value;
		}
	}

	/// <summary>The account bought chips in during the current hand (no second offer).</summary>
	public bool DidBuyInThisRound { get; set; }

	/// <summary>The camera that shows the table's screen layer.</summary>
	public GUICamera GUICamera { get; protected set; }

	/// <summary>The view that shows chat lines of spectators (players with no seat).</summary>
	public GUIFreeChatView GUIFreeChatMsg { get; protected set; }

	/// <summary>The animator of gifts sent between players.</summary>
	public GUIGiftAnimator GUIGiftAnim { get; protected set; }

	/// <summary>The panel with the quick actions (buy chips, invite...).</summary>
	public UIFastActionsPanel FastActionsPanel { get; protected set; }

	/// <summary>The root under which the players' chat bubbles are created.</summary>
	public UINode UIRootForPlayerChat { get; protected set; }

	/// <summary>The root under which table messages and notices are created.</summary>
	public UINode UIRootForMessage { get; protected set; }

	/// <summary>Set when the account asked to leave: the table sends LEAVEDESK when it closes.</summary>
	public bool LeaveRequest { get; protected set; }

	/// <summary>The rect of the chat button (where new chat is announced).</summary>
	public virtual Rect ChatButtonRect { get { return new Rect(); } }

	#endregion

	#region Life cycle

	protected override void DoUpdate()
	{
		base.DoUpdate();

		if (Time.time >= m_NextLoadMessageTime)
		{
			m_NextLoadMessageTime = Time.time + LOAD_MESSAGE_PERIOD;
			if (m_ChatQueue.Count > 0)
				LoadMessage();
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		EventSink.ChatMessage += EventSink_ChatMessage;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		EventSink.ChatMessage -= EventSink_ChatMessage;
		m_Players.Clear();
		m_ChatQueue.Clear();
	}

	#endregion

	#region Events of the table

	/// <summary>
	/// True when the event is for this table: same table ID, and a replay event only for a replay
	/// table (a live table ignores replayed events and the other way round). A removed table takes
	/// none (its players' handlers stay subscribed until a leave event they no longer get).
	/// </summary>
	public virtual bool CheckEvent(GameEventArgs _Event)
	{
		if (_Event == null || this.IsNULL() || Session == null || Session.Table == null)
			return false;
		if (_Event.Replay != Replay)
			return false;
		return _Event.TableID == Session.Table.ID;
	}

	#endregion

	#region Players

	/// <summary>Seats a player (once) and tells the listeners.</summary>
	public void AddPlayer(PlayerBase _Player)
	{
		if (_Player == null || m_Players.Contains(_Player))
			return;

		m_Players.Add(_Player);
		if (PlayerAdded != null)
			PlayerAdded(_Player);
	}

	/// <summary>Removes a player and tells the listeners.</summary>
	public void RemovePlayer(PlayerBase _Player)
	{
		if (_Player == null || !m_Players.Remove(_Player))
			return;

		if (PlayerRemoved != null)
			PlayerRemoved(_Player);
	}

	/// <summary>The seated player with that account ID, or null.</summary>
	public PlayerBase GetPlayerByID(ulong _ID)
	{
		for (int i = 0; i < m_Players.Count; i++)
		{
			PlayerBase player = m_Players[i];
			if (player != null && player.Info != null && player.Info.ID == _ID)
				return player;
		}
		return null;
	}

	/// <summary>The seated player at that place, or null.</summary>
	public PlayerBase GetPlayerByPlace(int _Place)
	{
		for (int i = 0; i < m_Players.Count; i++)
		{
			if (m_Players[i] != null && m_Players[i].PlaceIndex == _Place)
				return m_Players[i];
		}
		return null;
	}

	/// <summary>The seated player of that type at that place, or null.</summary>
	public T GetPlayerByPlace<T>(int _Place) where T : PlayerBase
	{
		return GetPlayerByPlace(_Place) as T;
	}

	/// <summary>
	/// Refreshes the seated players from a new list (matched by ID): their info, and the money each
	/// one has on the table (a poker seat's money left, otherwise the table amount).
	/// </summary>
	public void UpdateAllPlayers(PlayerInfo[] _Infos)
	{
		if (_Infos == null)
			return;

		foreach (PlayerInfo info in _Infos)
		{
			if (info == null)
				continue;
			PlayerBase player = GetPlayerByID(info.ID);
			if (player == null)
				continue;
			if (player.Info != null && !ReferenceEquals(player.Info, info))
				player.Info.CopyFrom(info);
			PokerPlayerInfo pokerInfo = info as PokerPlayerInfo;
			player.Money = pokerInfo != null ? pokerInfo.MoneyLeft : info.DAmount;
		}
	}

	/// <summary>The rect of the player's view in world coordinates; false when it has none.</summary>
	public virtual bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		return false;
	}

	/// <summary>The node a gift for that player flies to, or null.</summary>
	public virtual UINode GetGiftView(ulong _PlayerID)
	{
		return null;
	}

	/// <summary>How the chat bubble of that player is aligned.</summary>
	public virtual GUIPlayerChatView.BaloonStyle GetBaloonStyle(PlayerBase _Player)
	{
		return new GUIPlayerChatView.BaloonStyle(GUIPlayerChatView.BaloonAlign.CENTER, GUIPlayerChatView.PlayerChatViewOrientation.ArrowOnTop);
	}

	/// <summary>Seconds left until the warning phase of the account's turn ends; -1 for none.</summary>
	public virtual float TimeToEndOfWarningPhase()
	{
		return -1f;
	}

	/// <summary>
	/// Opens the buy-in dialog for this table; a successful pick sends SETMONEY for the account.
	/// </summary>
	public void ShowDialogChipsBuyInGame(Action<long, bool> _Success, Action _Fail)
	{
		if (Session == null || Session.Table == null)
			return;

		UIDialogChipsBuyInGame.Instantiate(this, Session.Table, this, (long _Amount, bool _AutoRebuy) =>
		{
			Session.AutoRebuyEnabled = _AutoRebuy;
			DidBuyInThisRound = true;
			GameClient.instance.Send(new Network.Packets.SetPokerMoney(Session.Table.ID, _Amount, _AutoRebuy, null, (string _Error) => LogError(_Error), null));
			if (_Success != null)
				_Success(_Amount, _AutoRebuy);
		}, _Fail, Session.AutoRebuyEnabled);
	}

	#endregion

	#region Chat

	/// <summary>
	/// Adds a chat line to the history (the chat screens show it at once) and, with _Queue, to the
	/// queue of bubbles shown over the sender's seat.
	/// </summary>
	public void AddChatText(ChatText _Text, bool _Queue = true)
	{
		if (_Text == null)
			return;

		if (_Text.PlayerID != 0)
		{
			PlayerBase sender = GetPlayerByID(_Text.PlayerID);
			if (AllMuted || (sender != null && sender.Muted) || (sender == null && ObserversMuted))
				return;
		}
		else if (DealerMuted && !string.IsNullOrEmpty(_Text.Nick))
		{
			return;
		}

		m_ChatHistory.Add(_Text);
		if (m_ChatHistory.Count > MAX_CHAT_HISTORY)
			m_ChatHistory.RemoveAt(0);

		if (_Queue && _Text.PlayerID != 0)
			m_ChatQueue.Add(_Text);

		if (ChatHistoryUpdated != null)
			ChatHistoryUpdated(_Text);
	}

	/// <summary>A line said at this table (CHATADD, pushed back to everyone there).</summary>
	private void EventSink_ChatMessage(ChatMessageEventArgs _Args)
	{
		if (CheckEvent(_Args))
			AddChatText(new ChatText { PlayerID = _Args.PlayerID, Nick = _Args.Nick, Text = _Args.Text });
	}

	/// <summary>Adds a chat action (a line with a button) to the history.</summary>
	public void AddChatAction(ChatAction _Action)
	{
		if (_Action == null)
			return;
		m_ChatHistory.Add(_Action);
		if (ChatHistoryUpdated != null)
			ChatHistoryUpdated(_Action);
	}

	/// <summary>Takes the oldest queued chat line that matches, or null.</summary>
	public ChatText DequeueChatMessage(Func<ChatText, bool> _Match)
	{
		for (int i = 0; i < m_ChatQueue.Count; i++)
		{
			ChatText text = m_ChatQueue[i];
			if (_Match == null || _Match(text))
			{
				m_ChatQueue.RemoveAt(i);
				return text;
			}
		}
		return null;
	}

	/// <summary>Shows queued chat lines as bubbles; the game tables say where.</summary>
	protected virtual void LoadMessage()
	{
	}

	/// <summary>Opens the chat with that text typed in (e.g. a reply to a nick).</summary>
	public virtual void OpenChat(string _Text)
	{
		Log("Open chat: " + _Text);
	}

	#endregion

	#region Leaving

	/// <summary>
	/// Leaves the table for the menu. With exitWithConfirmation the account is asked first. The
	/// table tells the server (LEAVEDESK) when its view closes, so the seat is freed and its chips
	/// go back to the balance: the callers' first flag does not decide that (the poker and roulette
	/// menus pass true, the HD blackjack bar and the leave-and-join dialog false, for a leave the
	/// player chose alike). onQuit runs after the table has gone.
	/// </summary>
	public void QuitToMenu(bool toMenu = true, bool exitWithConfirmation = false, string titleKey = "DIALOG_LEAVE_TABLE_TITLE", string textKey = "DIALOG_LEAVE_TABLE_TEXT", Action onQuit = null, bool enableCancelButton = true)
	{
		if (m_Quitting)
			return;

		if (exitWithConfirmation)
		{
			string text = Language.Get(titleKey ?? "DIALOG_LEAVE_TABLE_TITLE") + "\n" + Language.Get(textKey ?? "DIALOG_LEAVE_TABLE_TEXT");
			UIDialogModal dialog = null;
			dialog = UIDialogModal.Instantiate(UIDialogModal.DEFAULT_ID, this, UIDialogModal.DEFAULT_SIZE, (Rect _Rect) =>
			{
				return UIMessageQuestion.Create(null, "leave_table_question", _Rect, text, () =>
				{
					if (dialog.IsNotNULL())
						dialog.Remove();
					Quit(true, onQuit);
				}, () =>
				{
					if (dialog.IsNotNULL())
						dialog.Remove();
				});
			}, enableCancelButton);
			return;
		}

		Quit(true, onQuit);
	}

	/// <summary>Leaves the table at once and tells the account why.</summary>
	public void QuitWithError(string _Error, bool _SendLeave = false)
	{
		LogError("Quit with error: " + _Error);
		Quit(_SendLeave, () =>
		{
			UIDialogNotification.Instantiate(UIDialogNotificationContent.BannerColor.Red, _Error);
		});
	}

	private void Quit(bool _SendLeave, Action _OnQuit)
	{
		m_Quitting = true;
		LeaveRequest = _SendLeave && Session != null && Session.Table != null && !IsTutorial && !Replay;
		ReturnFromTable();
		if (_OnQuit != null)
			_OnQuit();
	}

	/// <summary>
	/// Closes the table view: detaches it from its slot (the view sends LEAVEDESK then, when asked
	/// to), goes back the way the session says and removes the table.
	/// </summary>
	protected virtual void ReturnFromTable()
	{
		Session session = Session;

		// A menu put in the slot by a game's override may have detached the table already.
		if (!m_Detached)
		{
			if (MultiviewManager.instance != null && IsAttached)
				MultiviewManager.instance.DetachViewFromSlot(Slot);
			else
				OnDetachView();
		}

		if (session != null && session.Return != null)
			session.Return();
		else
			DefaultReturn();

		if (!Destroying)
			Remove();
	}

	/// <summary>Remembers that the view left its slot (the games send LEAVEDESK then).</summary>
	public override void OnDetachView()
	{
		m_Detached = true;
		base.OnDetachView();
	}

	/// <summary>The view is in a slot again.</summary>
	public override void OnAttachView(MultiviewSlot _Slot, UINode _Group)
	{
		m_Detached = false;
		base.OnAttachView(_Slot, _Group);
	}

	/// <summary>Where a table goes back to when its session names no way back: the main menu.</summary>
	protected virtual void DefaultReturn()
	{
		MenuMain.Instantiate(true);
	}

	#endregion

	#region Log

	/// <summary>Puts the table's mark in front of a log line.</summary>
	protected virtual string PrefixLog(string _Log)
	{
		return GetType().Name + " : " + _Log;
	}

	public void Log(string _Log)
	{
		Print.Log(PrefixLog(_Log));
	}

	public void LogWarning(string _Log)
	{
		Print.LogWarning(PrefixLog(_Log));
	}

	public void LogError(string _Log)
	{
		Print.LogError(PrefixLog(_Log));
	}

	#endregion
}
