using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Poker against the server's stand-in: a seat from the lobby or, watching, through the buy-in, a hand played by
/// tapping the control bar (PlayerManualPoker) and the table's event handling up to the winner, sitting out and back,
/// leaving (J6); the replay of a played hand (J33); the tutorial (J34);
/// the raise slider's rules. The stand-in's pauses are shortened so that hands take seconds.
/// </summary>
[Collection("Session")]
public class PokerTests
{
	private readonly NetworkSession m_Session;

	public PokerTests(NetworkSession _Session)
	{
		m_Session = _Session;
		PokerTable.BotThinkMs = 100;
		PokerTable.StagePauseMs = 200;
		PokerTable.BetweenHandsMs = 600;
		PokerTable.BlindWaitMs = 500;
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("lobby_poker_table") != null && !UnityEngine.Object.FindObjectOfType<UITablesLoader>().IsLoading, 15f));
	}

	private static PokerEventBased OpenTable()
	{
		return UnityEngine.Object.FindObjectOfType<PokerEventBased>();
	}

	private static PlayerManualPoker Manual(PokerEventBased _Table)
	{
		return _Table == null ? null : _Table.Players.OfType<PlayerManualPoker>().FirstOrDefault();
	}

	/// <summary>Taps the table menu's item of that language key (PokerBase/Poker.MenuButtonConfigs).</summary>
	private static void TapMenu(string _Key)
	{
		UIButton item = Enumerable.Range(0, 8).Select(i => UIRender.HostFindNode("vertical_menu/button_" + i) as UIButton).FirstOrDefault(b => b != null && b.Text == Language.Get(_Key));
		Assert.NotNull(item);
		Assert.True(UIRender.HostTap(item.NodePath));
	}

	/// <summary>Leaves the table by its menu (a seated player confirms) and waits for the lobby.</summary>
	private void Leave(PokerEventBased _Table)
	{
		TapMenu("GAME_MENU_LEAVE");
		if (!_Table.Session.Spectate)
			Assert.True(EngineHost.RunUntil(() => UIRender.HostTap("leave_table_question/yes_button"), 5f));
		Assert.True(EngineHost.RunUntil(() => OpenTable() == null && UIRender.HostFindNode("lobby_poker_table") != null && !UnityEngine.Object.FindObjectOfType<UITablesLoader>().IsLoading, 15f));
		// A hand won by half the buy-in or more brings the rate-me question (Poker.OnDetachView): "later" closes it.
		UIButton later = UIRender.GetNodesFrontToBack().OfType<UIButton>().FirstOrDefault(b => b.Text == Language.Get("RATEME_LATER"));
		if (later != null)
			later.Action();
	}

	/// <summary>Taps away the lobby's first-time game list (MenuBase.CreateMenuBar), which covers the screen.</summary>
	private static void CloseGameSelector()
	{
		if (UIRender.HostTap("game_selector/close"))
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
	}

	/// <summary>The lobby's card of desk 101.</summary>
	private static UIBaseTableView TableView()
	{
		CloseGameSelector();
		return UnityEngine.Object.FindObjectsOfType<UIBaseTableView>().First(v => v.TableInfo != null && v.TableInfo.ID == 101);
	}

	/// <summary>Sits at desk 101 as the lobby's table card does on a double tap (UIPokerTableView.DoPlay).</summary>
	private PokerEventBased Sit()
	{
		UIBaseTableView view = TableView();
		TableManager.instance.Play(view.TableInfo, view.Controller.Return, ExternalApp.Location.TABLES, false);
		Assert.True(EngineHost.RunUntil(() => Manual(OpenTable()) != null, 20f));
		return OpenTable();
	}

	/// <summary>Whether the rect lies inside the view.</summary>
	private static bool InView(Rect _Rect)
	{
		return _Rect.xMin >= 0f && _Rect.yMin >= 0f && _Rect.xMax <= UICamera.width && _Rect.yMax <= UICamera.height;
	}

	/// <summary>
	/// Taps a free seat at its point as the player sees it: the seats, their buttons and the board's cards stand
	/// inside the view (the board is laid out about its centre).
	/// </summary>
	private static void TapFreeSeat(PokerEventBased _Table)
	{
		UINode sit = UIRender.HostFindNode("sit_button_root/SitButton");
		foreach (UINode node in UnityEngine.Object.FindObjectsOfType<UIPokerPlace>().Concat(new UINode[] { sit, _Table.BoardCards }))
			Assert.True(InView(node.RectInWCS), node.NodePath + " " + node.RectInWCS);
		UIRender.HostTapAt(sit.RectInWCS.center);
	}

	/// <summary>Runs the table until _Done, acting on each turn of the player with _Act.</summary>
	private static bool PlayUntil(PlayerManualPoker _Manual, Action<PlayerManualPoker> _Act, Func<bool> _Done)
	{
		PlayerStakeEventArgsPrivate acted = null;
		return EngineHost.RunUntil(() =>
		{
			if (_Manual.Phase == PokerPlayerPhase.DoingStake && _Manual.StakeConfig != acted)
			{
				acted = _Manual.StakeConfig;
				_Act(_Manual);
			}
			return _Done();
		}, 60f);
	}

	/// <summary>J6: sit, play a hand by raising from the control bar, checking or calling, leave; the chips go back to the balance.</summary>
	[Fact]
	public void SitPlayAHandAndLeave()
	{
		// Hands follow each other after the winners are shown.
		PokerTable.BetweenHandsMs = 4000;
		PokerEventBased table = Sit();
		PlayerManualPoker manual = Manual(table);
		PokerTable server = PokerHandlers.Find(m_Session.Server, (long)table.Session.Table.ID);
		PokerTable.Seat seat = server.Seats.First(s => s != null && s.AccountID == (long)Account.instance.Info.ID);
		long balance = m_Session.Server.Accounts.Find((long)Account.instance.Info.ID).Chips;
		Assert.True(EngineHost.RunUntil(() => (long)Account.instance.Info.Amount == balance, 5f));

		long hand = -1;
		bool raised = false;
		Assert.True(PlayUntil(manual, m =>
		{
			// The player's cards show open in the print; the action bar's texts show no format placeholder.
			Assert.True(EngineHost.RunUntil(() => m.Cards.All(c => UIRender.HostPrintTree().Contains("\"" + c + "\"")), 5f));
			Assert.DoesNotContain("{0}", UIRender.HostPrintTree());
			// The first raise offered goes through the control bar: a tap opens the slider, a second tap confirms.
			if (!raised && m.StakeConfig.Raise > 0 && m.Money > m.StakeConfig.Raise)
			{
				raised = true;
				Assert.True(UIRender.HostTap("raise_screenbutton"));
				Assert.True(EngineHost.RunUntil(() => !UIRaiseTutorial.InProgress, 10f));
				Assert.True(UIRender.HostTap("raise_screenbutton"));
				Assert.True(EngineHost.RunUntil(() => m.State == "POKER_PLAYER_RAISE" && seat.HandBet >= (long)m.StakeConfig.Raise, 5f));
			}
			else
			{
				Assert.True(UIRender.HostTap(m.StakeConfig.Check ? "check_screenbutton" : "call_screenbutton"));
				Assert.Equal(PokerPlayerPhase.StandBy, m.Phase);
			}
		}, () =>
		{
			if (hand < 0 && raised)
				hand = server.HandID;
			return hand >= 0 && (server.HandID != hand || server.Street == PokerTable.HandStreet.None);
		}));
		Assert.True(EngineHost.RunUntil(() => (long)manual.Money == seat.Chips, 5f));
		// The winner's seat shows in the print what it won with (its hand, or that it won).
		string[] won = Enum.GetValues(typeof(CardCombination)).Cast<CardCombination>().Select(c => c.ToName()).Concat(new[] { "POKER_PLAYER_WINNER" }).ToArray();
		Assert.True(EngineHost.RunUntil(() =>
		{
			GUIPlayerView winner = UnityEngine.Object.FindObjectsOfType<GUIPlayerViewPortraitPoker>().FirstOrDefault(v => v.Winner);
			string state = winner == null ? null : ((PlayerPoker)winner.Player).State;
			return won.Contains(state) && UIRender.HostPrintTree().Split('\n').Any(l => l.Contains("game_opponent_state") && l.EndsWith("\"" + Language.Get(state) + "\""));
		}, 5f));

		long chips = seat.Chips;
		Leave(table);
		Assert.True(EngineHost.RunUntil(() => (long)Account.instance.Info.Amount == balance + chips, 5f));
		Assert.DoesNotContain(server.Seats, s => s != null && s.AccountID == (long)Account.instance.Info.ID);
	}

	/// <summary>
	/// J33, with sitting out (J6): a hand played is in the table menu's replay list and plays back to its end while
	/// the player sits out (a turn at the live table would hide the replay); then the player comes back.
	/// </summary>
	[Fact]
	public void SitOutReplayAPlayedHandAndComeBack()
	{
		Poker table = (Poker)Sit();
		PokerTable.Seat seat = PokerHandlers.Find(m_Session.Server, 101).Seats.First(s => s != null && s.AccountID == (long)Account.instance.Info.ID);
		Assert.True(PlayUntil(Manual(table), m =>
		{
			Assert.True(UIRender.HostTap("fold_screenbutton"));
			Assert.Equal(PokerPlayerPhase.NotInGame, m.Phase);
		}, () => table.ReplayRecorder.ReplayList.Count > 0));
		TapMenu("GAME_MENU_SIT_OUT");
		Assert.True(EngineHost.RunUntil(() => table.IsPlayerSitout && seat.SittingOut, 5f));

		// The menu's replay item opens the list; its first row plays the hand back.
		TapMenu("GAME_MENU_REPLAY_LIST");
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("replay_0/button_0") != null, 5f));
		Assert.True(UIRender.HostTap("replay_0/button_0"));
		PokerReplay replay = null;
		Assert.True(EngineHost.RunUntil(() => (replay = UnityEngine.Object.FindObjectOfType<PokerReplay>()) != null, 5f));
		Assert.Same(table.ReplayRecorder.ReplayList[0], replay.Player.Replay);
		Assert.True(EngineHost.RunUntil(() => replay.Player.AllEventsPlayed, 30f));
		replay.Close(true);

		// On HD the sit-out item turns into the return item while the player sits out.
		TapMenu("POKER_RESUME_SITOUT_BUTTON");
		Assert.True(EngineHost.RunUntil(() => !table.IsPlayerSitout && !seat.SittingOut, 5f));
		Leave(table);
	}

	/// <summary>
	/// J6, watching desk 101 then tapping a free seat at its point: with less than the buy-in IsEnoughChips refuses
	/// (UIDialogChipsBuyInGame) and no seat is taken; with the balance the buy-in dialog (UIChipsBuyInGame)
	/// buys in for its maximum.
	/// </summary>
	[Fact]
	public void WatchingThenSittingBuysInOrIsRefused()
	{
		UIBaseTableView view = TableView();
		TableManager.instance.Observe(view.TableInfo, view.Controller.Return, ExternalApp.Location.TABLES, false);
		Assert.True(EngineHost.RunUntil(() => OpenTable() != null && UIRender.HostFindNode("sit_button_root/SitButton") != null, 20f));
		PokerEventBased table = OpenTable();
		PokerTable server = PokerHandlers.Find(m_Session.Server, 101);
		double amount = Account.instance.Info.Amount, real = Account.instance.Info.RealAmount;
		Account.instance.Info.Amount = Account.instance.Info.RealAmount = view.TableInfo.Buyin.MinBuyin - 1;
		try
		{
			TapFreeSeat(table);
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("text_page/title") != null, 5f));
			Assert.Equal(Language.Get("NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY"), ((UIText)UIRender.HostFindNode("text_page/title")).Text);
			Assert.True(UIRender.HostTap("text_page/button_0"));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("text_page/title") == null, 5f));
		}
		finally
		{
			Account.instance.Info.Amount = amount;
			Account.instance.Info.RealAmount = real;
		}
		Assert.True(table.Session.Spectate);
		Assert.DoesNotContain(server.Seats, s => s != null && s.AccountID == (long)Account.instance.Info.ID);

		TapFreeSeat(table);
		UIChipsBuyInGame buyIn = null;
		Assert.True(EngineHost.RunUntil(() => (buyIn = UnityEngine.Object.FindObjectOfType<UIChipsBuyInGame>()) != null, 5f));
		Assert.True(UIRender.HostTap(buyIn.NodePath + "/max"));
		long max = buyIn.Max;
		Assert.Equal(max, buyIn.Amount);
		Assert.True(UIRender.HostTap(buyIn.NodePath + "/button_1"));
		PokerTable.Seat seat = null;
		Assert.True(EngineHost.RunUntil(() => (seat = server.Seats.FirstOrDefault(s => s != null && s.AccountID == (long)Account.instance.Info.ID)) != null && Manual(table) != null, 10f));
		Assert.Equal(max, seat.Chips + seat.HandBet);
		Assert.False(table.Session.Spectate);
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Amount == amount - max, 5f));
		Leave(table);
	}

	/// <summary>J34: the poker tutorial of the lobby's tutorial button (MiniButtons) runs its scripted hands to the end with no server.</summary>
	[Fact]
	public void TutorialRunsItsStepsToTheEnd()
	{
		CloseGameSelector();
		UIButton button = UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.NodePath.Contains("mini_buttons/") && b.Text == Language.Get("MAIN_FLOATING_TUTORIAL").ToUpperInvariant());
		Assert.True(UIRender.HostTap(button.NodePath));
		PokerTutorial tutorial = null;
		Assert.True(EngineHost.RunUntil(() => (tutorial = UnityEngine.Object.FindObjectOfType<PokerTutorial>()) != null, 5f));
		// No network in the tutorial: its waits need not take wall-clock time.
		EngineHost.Paced = false;
		try
		{
			Assert.True(EngineHost.RunUntil(() =>
			{
				UIRender.HostTap("ButtonNext");
				return UIRender.HostFindNode("PlayNowButton") != null;
			}, 300f, 0.25f));
		}
		finally
		{
			EngineHost.Paced = true;
		}
		Assert.Contains("Tutorial tip 46", UIRender.HostPrintTree());
		// Its play-now button stands inside the view.
		Assert.True(InView(UIRender.HostFindNode("PlayNowButton").RectInWCS));
		tutorial.QuitToMenu(false);
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<PokerTutorial>() == null && UIRender.HostFindNode("lobby_poker_table") != null, 15f));
	}

	/// <summary>The raise slider (UIRaiseBet): its amount stays between Min and Max and rounds to two digits between them; a touch on it is taken.</summary>
	[Fact]
	public void RaiseSliderKeepsItsAmountBetweenMinAndMax()
	{
		UINode root = UINode.Create(null, "raise_test", new Rect(0f, 0f, 400f, 400f));
		UIRaiseBet raise = UIRaiseBet.Create(root, "raise_control", new Rect(0f, 0f, 100f, 300f), null, null, GameID.POKER);
		try
		{
			raise.Show(20, 190, 40);
			Assert.Equal(40, raise.RoundedAmount);
			raise.UpdateVal(1000);
			Assert.Equal(190, raise.RoundedAmount);
			raise.UpdateVal(-5);
			Assert.Equal(20, raise.RoundedAmount);
			// 0 is the all-in end, 1 the minimum.
			raise.PercentValue = 0;
			Assert.Equal(190, raise.RoundedAmount);
			raise.PercentValue = 1;
			Assert.Equal(20, raise.RoundedAmount);
			raise.UpdateVal(157);
			Assert.Equal(160, raise.RoundedAmount);
			raise.UpdateVal(189);
			Assert.Equal(190, raise.RoundedAmount);
			// Without a confirm button (as the tutorial's slider), a touch on the slider is taken.
			raise.CurrentState = UIRaiseBet.State.Normal;
			UIRender.HotControl = 0;
			raise.OnProcessEvent(new UIEvent(UIEventType.TouchDown, raise.RectInWCS.center));
			Assert.NotEqual(0, UIRender.HotControl);
		}
		finally
		{
			root.Remove(-1f);
		}
	}
}
