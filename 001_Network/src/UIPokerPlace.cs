/*
 * Manages one seat at a poker table view: a chair image that fades in or out and, while the seat
 * is free, a button laid over it. ShowChair and HideChair record whether the seat is taken, switch
 * the button and start an alpha fade that Update steps each frame using the table's time provider.
 * The button is a sit button while the session is spectating, which starts the join flow in Join,
 * and an invite button otherwise. Initialize subscribes to the session's spectate event so the
 * seat is refreshed on each change, and DoDestroy unsubscribes. m_Chair exists only after
 * CreateChair, and Update uses it whenever a fade is running.
 */
using UnityEngine;

public class UIPokerPlace : UINode
{
	/// <summary>
	/// Seconds for a full fade between alpha 0 and 1; at a deltaTime of 0.1 each frame moves alpha
	/// by 0.2.
	/// </summary>
	float ANIM_TIME = .5f;
	UINode			m_SitButton;
	UINode			m_InviteButton;
	Table m_Table;
	UIImage m_Chair;
	/// <summary>
	/// Set by HideChair and cleared by ShowChair; ShowButton does nothing while it is true.
	/// </summary>
	bool m_Taken;
	float m_Alpha = 1;

	enum AnimState{ Stopped, Hide, Show }
	AnimState m_AnimState = 0;
	bool m_ButtonDisabled;

	/// <summary>
	/// Config starts as a fresh PlacePositionConfig, and the properties below only forward to it,
	/// so none of them may be used before this assignment.
	/// </summary>
	public static UIPokerPlace	Create(UINode _Node, string _Id, Rect _Rect, Table _Table, bool _ButtonDisabled = false)
	{
		UIPokerPlace ret = UITools.CreateObject<UIPokerPlace>(_Node, _Id);
		ret.Create(_Rect);
		ret.Config = new PlacePositionConfig();
		ret.Initialize(_Table, _ButtonDisabled);

		return ret;
	}

	public PlacePositionConfig Config
	{
		get; set;
	}

	public Rect ChairRect
	{
		get { return Config.ChairRect; }
		set { Config.ChairRect = value; }
	}

	public Rect ButtonRect
	{
		get { return Config.ButtonRect; }
		set { Config.ButtonRect = value; }
	}

	public PlayerViewOrientation Orientation
	{
		get { return Config.Orientation; }
		set { Config.Orientation = value; }
	}

	public int PlaceIndex
	{
		get { return Config.PlaceIndex; }
		set { Config.PlaceIndex = value; }
	}

	public PlayerPositionConfig PositionConfig
	{
		get { return Config.PositionConfig; }
		set { Config.PositionConfig = value; }
	}

	public int LocalIndex
	{
		get { return Config.LocalIndex; }
		set { Config.LocalIndex = value; }
	}

	void Update()
	{
		// Alpha is applied before it is stepped, so each frame shows the previous frame's value;
		// the clamp branches then set the exact end value.
		if (m_AnimState != AnimState.Stopped)
		{
			m_Chair.SetAlpha(m_Alpha);
			switch (m_AnimState)
			{
				case AnimState.Show:
					// Example: alpha 0.9 with deltaTime 0.1 gives 1.1, which stops the fade and
					// pins alpha to 1.
					m_Alpha = m_Alpha + m_Table.TimeProvider.deltaTime / ANIM_TIME;
					if (m_Alpha >= 1)
					{
						m_AnimState = AnimState.Stopped;
						m_Chair.SetAlpha(1f);
						m_Alpha = 1;
					}
					break;
				case AnimState.Hide:
					m_Alpha = m_Alpha - m_Table.TimeProvider.deltaTime / ANIM_TIME;
					if (m_Alpha <= 0)
					{
						m_AnimState = AnimState.Stopped;
						m_Chair.SetAlpha(0f);
						m_Alpha = 0;
					}
					break;
			}
		}
	}

	public void CreateChair(int _ChairIndex)
	{
		var pokerTableInfo = m_Table.Session.Table as PokerTableInfo;
		// Style name is chair_ plus the index, with a _vip suffix when the session table is a
		// PokerTableInfo marked VIP or Pro; index 3 at a VIP table gives chair_3_vip.
		UIStyle s = UIRender.GetStyle(string.Format("chair_{0}{1}", _ChairIndex, pokerTableInfo!= null && (pokerTableInfo.IsVip || pokerTableInfo.IsPro) ? "_vip" : string.Empty ));
		m_Chair = UIImage.Create(this, "Chair_" + _ChairIndex, Config.ChairRect, s, false);
	}

	public void ShowChair()
	{
		m_Taken = false;

		ShowButton();

		//анимация при показе места только для стандартного разрешения 
		if (!AppConfig.IS_HD)
			m_AnimState = AnimState.Show;
	}

	public void HideChair()
	{
		m_Taken = true;

		HideButton();

		//анимация при показе места только для стандартного разрешения 
		if (!AppConfig.IS_HD)
			m_AnimState = AnimState.Hide;
	}

	void Initialize(Table _Table, bool _ButtonDisabled)
	{
		m_Table = _Table;
		// DoDestroy removes this handler, so a destroyed place is not called on later spectate
		// changes.
		m_Table.Session.SpectateChanged += Session_SpectateChanged;
		m_ButtonDisabled = _ButtonDisabled;
	}

	bool IsTutorial()
	{
		return m_Table is PokerTutorial;
	}

	void ShowButton()
	{
		//если место занято, кнопка указана невидимой или выключены кнопки, то ничего не делаем
		if (m_Taken || (m_Table.Session.Tournament && m_Table.Session.GameWasInProcess) || m_ButtonDisabled)
		{
			return;
		}

		// Both buttons are turned off first, so only the one matching the current spectate mode
		// ends up active.
		HideButton();

		if (m_Table.Session.Spectate)
		{
			// Built on first use and reused afterwards; a transparent UIButton covers the whole
			// place while the image is drawn at ButtonRect.
			if(m_SitButton.IsNULL())
			{
				UIStyle s = UIRender.GetStyle("player_sit_button");
				m_SitButton = UINode.Create((UINode)this, "sit_button_root", new Rect(0, 0, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), false);
				UIImage.Create((UINode)m_SitButton, "SitButton", Config.ButtonRect, s, false);
				UIButton.Create((UINode)m_SitButton, "SitButton", new Rect(0, 0, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), string.Empty, UIStyle.none, () =>{
					// Tutorial tables never start a join; on a successful join the return callback
					// clears Spectate on the session.
					if (m_Table is PokerTutorial)
					{
						return;
					}
					Join(m_Table.Session.Table, Config.PlaceIndex, (_Place)=>{ m_Table.Session.Spectate = false; }, true);
				}, null);
			}
			else
			{
				m_SitButton.gameObject.SetActive(true);
			}
			// In a tutorial the sit button stays inactive even though it exists.
			m_SitButton.gameObject.SetActive(!IsTutorial());
		}
		else
		{
			// Outside spectate mode a free seat offers an invite button instead, built on first
			// use and opening the table invite dialog.
			if(m_InviteButton.IsNULL())
			{
				UIStyle s = UIRender.GetStyle("player_invite_button");
				m_InviteButton = UINode.Create((UINode)this, "invite_button_root", new Rect(0, 0, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), false);
				UIImage.Create(m_InviteButton, "InviteButton", Config.ButtonRect, s, false);
				UIButton.Create(m_InviteButton, "InviteButton", new Rect(0, 0, GUIPlayerViewPortraitPoker.PokerPlaceWidth, GUIPlayerViewPortraitPoker.PokerPlaceHeight), string.Empty, UIStyle.none, () =>
				{
					UIDialogTableInvite.Instantiate(m_Table);
				}, null);
			}
			else
			{
				m_InviteButton.gameObject.SetActive(true);
			}
		}
	}

	void HideButton()
	{
		if (m_InviteButton.IsNotNULL())
			m_InviteButton.gameObject.SetActive(false);

		if (m_SitButton.IsNotNULL())
			m_SitButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Chooses a buy-in by table type, then sends one JoinPokerTable packet through
	/// jointableAction; it returns true in every branch, and failures arrive through the packet's
	/// error callback.
	/// </summary>
	bool Join(TableInfo _Join, int _PlaceId, System.Action<int> _Return, bool _ChipsDialog = true)
	{
		// On error it closes the processing indicator, logs, shows the join error dialog and
		// records the message; on completion it only closes the indicator.
		System.Action<long, bool> jointableAction = (_Amount, _AutoRebuyEnabled) =>
		{
			GameClient.instance.Send(new Network.Packets.JoinPokerTable(_Join.ID, _PlaceId, _Amount, _AutoRebuyEnabled, _Return, (_Error) => 
			{
				UIProcessing.DestroyInstance();
				Print.LogError(_Error);
				UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR", false, null), Language.Get("ERROR_PACKET_JOINTABLE", false, null), true, UIDialog.BehaviourType.HideIfHidden, false);
				StatisticManager.LogErrorMessage("ERROR_PACKET_JOINTABLE");

			}, () =>
			{
				UIProcessing.DestroyInstance();

			}));
		};

		// Tournament tables whose desk type is above the account's shootout level go through the
		// shootout flow first; desk type 4 gives shootoutRound 2, and the buy-in then comes from
		// ShootoutTournamentDeskTypes[1].
		if (_Join is PokerTableInfo && ((PokerTableInfo)_Join).IsTournament && (int)((PokerTournamentTableInfo)_Join).TournamentDeskType > Account.instance.Info.ShootOutLevel)
		{
			int shootoutRound = (int)((PokerTournamentTableInfo)_Join).TournamentDeskType - 2;
			PokerTableLoader.PlayShootoutTournament(shootoutRound, () =>
			{
				jointableAction((long)TournamentManager.instance.ShootoutTournamentDeskTypes[shootoutRound - 1].TournamentBuyIn, false);
			}, null);
		}
		else if (_Join is PokerTableInfo && ((PokerTableInfo)_Join).IsTournament)
		{
			var pokerTable = (PokerTournamentTableInfo)_Join;
			long buyin = pokerTable.TournamentBuyIn;

			// The join is sent when IsEnoughChips returns true, and also from its callback when
			// that reports success.
			if (GameManager.instance.IsEnoughChips(buyin, delegate(bool _Success)
				{
					if (_Success)
					{
						jointableAction(buyin, false);
					}
				}, "NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY", null))
			{
				jointableAction(buyin, false);
			}
		}
		else if (!_ChipsDialog)
		{
			// Without the chips dialog the stored personal buy-in is used, falling back to the
			// table minimum when it is 0.
			double buyIn = _Join.YourBuyIn;

			if (buyIn == 0)
			{
				buyIn = _Join.Buyin.MinBuyin;
			}
			jointableAction((long)buyIn, m_Table.Session.AutoRebuyEnabled);
		}
		else
		{
			// The amount chosen in the dialog is sent, and its auto-rebuy choice is stored on the
			// session, so later joins start from it.
			UIDialogChipsBuyInGame.Instantiate(
				m_Table,
				_Join,
				m_Table,
				(_Amount, _AutoRebuyEnabled) =>
				{
					m_Table.Session.AutoRebuyEnabled = _AutoRebuyEnabled;
					jointableAction(_Amount, _AutoRebuyEnabled);
				},
				()=>{},
				m_Table.Session.AutoRebuyEnabled,
				_PlaceId);
		}

		return true;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		// Table and session are both checked before unsubscribing.
		if (m_Table.IsNotNULL() && m_Table.Session != null)
		{
			m_Table.Session.SpectateChanged -= Session_SpectateChanged;
		}
	}

	void Session_SpectateChanged(bool _Spectate)
	{
		// Reapplies the current taken state, rebuilding the button for the new spectate mode and
		// restarting the fade on non-HD builds.
		if (!m_Taken)
			ShowChair();
		else
			HideChair();
	}
}
