using System;
using System.Linq;
using System.Xml.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The tournament jobs from the lobby of the guest session: the hub (J20), sit-n-go (J21), shootout (J22) and the
/// weekly tournament rating (J23) with its cup (J26), against the server's stand-in.
/// </summary>
[Collection("Session")]
public class TournamentTests
{
	private readonly NetworkSession m_Session;

	public TournamentTests(NetworkSession _Session)
	{
		m_Session = _Session;
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected && UIRender.HostFindNode("button_playnow") != null, 10f));
		// The first lobby of an account opens the game selector (MenuBase); a tap beside it closes it.
		if (UIRender.HostTap("game_selector/close"))
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
	}

	/// <summary>J20: the lobby's tournament button opens the hub with the weekly, sit-n-go and shootout tiles.</summary>
	[Fact]
	public void HubListsTheTournaments()
	{
		Assert.True(UIRender.HostTap("button_tournament"));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("tournaments_list") != null, 5f));
		Assert.NotNull(Tile<UITournamentButtonWeekly>());
		Assert.NotNull(Tile<UITournamentButtonSitNGo>());
		Assert.NotNull(Tile<UITournamentButtonShootout>());
		CloseDialogs();
	}

	/// <summary>J21: the sit-n-go dialog's play button buys in (TN_PLAYNOW -b), seats the guest at the tournament table;
	/// when the other stacks are gone he takes place 1 and its prize (the balance and the result the client keeps), which
	/// counts for his weekly points and place.</summary>
	[Fact]
	public void SitNGoIsPlayedToTheWin()
	{
		long chips = Guest.Chips;
		Play<UITournamentButtonSitNGo>("content/button_0");
		AtTournamentTable(() =>
		{
			Assert.Equal(chips - 1100, Guest.Chips);
			Win(chips - 1100 + 4500);
		});
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Amount == chips - 1100 + 4500 && Results().Any(r => r.DeskType == 2 && r.Place == 1 && r.Amount == 4500 && r.WeeklyPoints == 90 && r.WeeklyPlace == 1 && r.WeeklyRank == 1), 5f));
		Assert.Equal((ulong)TournamentHandlers.WeeklyPoints(Guest.ID), Account.instance.Info.WeeklyTnPoints);
		CloseResult();
	}

	/// <summary>J22: round 1 of the shootout is bought in with chips (TN_PLAYNOW -t); leaving the table loses it, in the
	/// last place.</summary>
	[Fact]
	public void ShootoutRoundOneIsLost()
	{
		long chips = Guest.Chips;
		Play<UITournamentButtonShootout>("button_play_0");
		AtTournamentTable(() => Assert.Equal(chips - 500, Guest.Chips));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Amount == chips - 500 && Results().Any(r => r.DeskType == 3 && r.Place == 5), 5f));
		CloseResult();
	}

	/// <summary>J22: round 1 won (place 1, its prize) opens round 2 (SHOOTOUTLEVEL 4), played at no price; leaving round 2
	/// loses it and leads back to round 1.</summary>
	[Fact]
	public void ShootoutRoundWonOpensTheNext()
	{
		long chips = Guest.Chips;
		Play<UITournamentButtonShootout>("button_play_0");
		AtTournamentTable(() => Win(chips - 500 + 1000));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.ShootOutLevel == 4 && Results().Any(r => r.DeskType == 3 && r.Place == 1 && r.Amount == 1000), 5f));
		CloseResult();
		Play<UITournamentButtonShootout>("button_play_1");
		AtTournamentTable(() => Assert.Equal(chips + 500, Guest.Chips));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.ShootOutLevel == 3 && Results().Any(r => r.DeskType == 4 && r.Place == 5), 5f));
		CloseResult();
	}

	/// <summary>J22: a round above the guest's level is offered for coins; bought, its coins go (TN_PLAYNOW -t2).</summary>
	[Fact]
	public void ShootoutRoundAboveTheLevelIsBoughtWithCoins()
	{
		long chips = Guest.Chips, gold = Guest.Gold;
		SetMoney(chips, 20);
		try
		{
			Play<UITournamentButtonShootout>("button_play_1");
			Assert.True(EngineHost.RunUntil(() => UIRender.HostTap("NotEnoughCoinsDialog/window/content/text_page/button_1"), 5f));
			AtTournamentTable(() => Assert.Equal(0, Guest.Gold));
			Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Gold == 0 && Results().Any(r => r.DeskType == 4 && r.Place == 5), 5f));
			CloseResult();
		}
		finally
		{
			SetMoney(chips, gold);
		}
	}

	/// <summary>J23: the weekly tile opens the rating (SEEWEEKLYTN), which lists the players in their places.</summary>
	[Fact]
	public void WeeklyRatingListsThePlaces()
	{
		Play<UITournamentButtonWeekly>(null);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("place_content/nick") != null, 5f));
		Assert.Equal(Guest.Nick, ((UIText)UIRender.HostFindNode("place_content/nick")).Text);
		Assert.DoesNotContain("{0}", UIRender.HostFindNode("header/rewards").DisplayText);
		CloseDialogs();
	}

	/// <summary>J23: a friend not in the rating is listed on its friends tab; his invite button sends INVITEBUDDYWEEKLYTN
	/// and turns into the sent label.</summary>
	[Fact]
	public void WeeklyFriendIsInvited()
	{
		string nick = "Weekly" + Guid.NewGuid().ToString("N").Substring(0, 6);
		UserAccount friend = m_Session.Server.Accounts.Create(nick + "@example.com", "secret", nick);
		SocialHandlers.Befriend(Guest.ID, friend.ID);
		try
		{
			FriendManager.instance.RefreshFriends(false);
			Assert.True(EngineHost.RunUntil(() => FriendManager.instance.IsFriend((ulong)friend.ID), 5f));
			Play<UITournamentButtonWeekly>(null);
			Assert.True(EngineHost.RunUntil(() => UIRender.HostTap("toggle_friends"), 5f));
			Func<UIWeeklyTournamentRatingInvitableFriendItem> row = () => Tile<UIWeeklyTournamentRatingInvitableFriendItem>(r => r.GetComponentsInChildren<UIText>().Any(t => t.Text == nick));
			Assert.True(EngineHost.RunUntil(() => row() != null, 5f));
			UIRender.HostTapAt(row().GetComponentsInChildren<UIButton>().First(b => b.name == "invite_button").RectInWCS.center);
			Assert.True(EngineHost.RunUntil(() => TournamentHandlers.Invited(Guest.ID, friend.ID), 5f));
			Assert.True(UIRender.HostFindNode(row().NodePath + "/invited_label") != null);
		}
		finally
		{
			SocialHandlers.Unfriend(Guest.ID, friend.ID);
			FriendManager.instance.RefreshFriends(false);
			CloseDialogs();
		}
	}

	/// <summary>J23: the end of the week pays the reward of the guest's place once and shows it (WEEKLY_TOURNAMENT_FINISHED);
	/// the tournaments count it as unread until the rating is opened; the place's cup is on the profile's cups page.</summary>
	[Fact]
	public void WeeklyTournamentEndPaysThePlace()
	{
		long chips = Guest.Chips, gold = Guest.Gold;
		TournamentHandlers.AddWeeklyPoints(Guest.ID, 1000000000);
		TournamentHandlers.FinishWeeklyTournament(m_Session.Server);
		try
		{
			Assert.True(EngineHost.RunUntil(() => UIRender.HostPrintTree().Contains(Language.Format("NOTIFICATION_TOURNAMENT_WEEKLY_TITLE", 1).ToUpperInvariant()), 5f));
			Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Amount == chips + Catalogue.WeeklyRanks[0].Chips && Account.instance.Info.Gold == gold + Catalogue.WeeklyRanks[0].Gold, 5f));
			Assert.Equal(1, TournamentManager.instance.GetUnreadCount());
			CloseResult();
			TournamentHandlers.FinishWeeklyTournament(m_Session.Server);
			EngineHost.RunUntil(() => false, 0.5f);
			Assert.Equal(chips + Catalogue.WeeklyRanks[0].Chips, Guest.Chips);
		}
		finally
		{
			SetMoney(chips, gold);
		}
		Play<UITournamentButtonWeekly>(null);
		Assert.Equal(0, TournamentManager.instance.GetUnreadCount());
		CloseDialogs();
		// The first place's rank gives its cup (J26), which the profile's cups page shows.
		MenuProfile.Instantiate(UIProfile.PageType.Cups);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("profile_cups") != null && UIRender.HostFindNode("profile_cups").GetComponentsInChildren<UICup>().Length > 0, 5f));
		MenuProfile.DestroyDialog();
	}

	/// <summary>The refusals before TN_PLAYNOW: a sit-n-go without the chips of its buy-in offers the chips store; shootout
	/// round 2 above the guest's level offers coins instead, and without them the coins store. Nothing is bought in.</summary>
	[Fact]
	public void BuyInAndLevelAreRefused()
	{
		long chips = Guest.Chips, gold = Guest.Gold;
		SetMoney(100, 19);
		try
		{
			Play<UITournamentButtonSitNGo>("content/button_0");
			Assert.True(EngineHost.RunUntil(() => UIRender.HostPrintTree().Contains(Language.Get("NOT_ENOUGH_CHIPS_TITLE")), 5f));
			CloseDialogs();
			Play<UITournamentButtonShootout>("button_play_1");
			Assert.True(EngineHost.RunUntil(() => UIRender.HostTap("NotEnoughCoinsDialog/window/content/text_page/button_1"), 5f));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostPrintTree().Contains(Language.Get("NOT_ENOUGH_COINS_TITLE")), 5f));
			CloseDialogs();
			Assert.True(Guest.Chips == 100 && Guest.Gold == 19 && PokerView == null);
		}
		finally
		{
			SetMoney(chips, gold);
		}
	}

	/// <summary>Sets the guest's chips and coins at the stand-in and on the client (BALANCE, PROFILE).</summary>
	private void SetMoney(long _Chips, long _Gold)
	{
		XElement player;
		lock (m_Session.Server.Accounts.Sync)
		{
			Guest.Chips = _Chips;
			Guest.Gold = _Gold;
			player = LoginHandlers.Player(Guest);
		}
		LobbyHandlers.PushBalance(m_Session.Server, Guest);
		m_Session.Server.Push(Guest.ID, LobbyHandlers.Notify("PROFILE", new XElement("M", player)));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Amount == _Chips && Account.instance.Info.Gold == _Gold, 5f));
	}

	/// <summary>The tournament results the client keeps in its events log.</summary>
	private static TournamentWinEventArgs[] Results()
	{
		EventManager.EventGroup group;
		return EventManager.instance.History.TryGetValue(ServerEventType.Tournaments, out group) ? group.List.OfType<TournamentWinEventArgs>().ToArray() : new TournamentWinEventArgs[0];
	}

	/// <summary>Runs _Run with the stand-in's poker tables acting without pauses (the guest's turns time out at once).</summary>
	private static bool Quickly(Func<bool> _Run)
	{
		int turn = PokerTable.TurnSeconds, grace = PokerTable.TimeoutGraceMs, think = PokerTable.BotThinkMs, stage = PokerTable.StagePauseMs;
		PokerTable.TurnSeconds = 1;
		PokerTable.TimeoutGraceMs = PokerTable.BotThinkMs = PokerTable.StagePauseMs = 10;
		try
		{
			return _Run();
		}
		finally
		{
			PokerTable.TurnSeconds = turn;
			PokerTable.TimeoutGraceMs = grace;
			PokerTable.BotThinkMs = think;
			PokerTable.StagePauseMs = stage;
		}
	}

	/// <summary>At the tournament table: the other stacks go between two hands until the guest's balance is _Chips.</summary>
	private void Win(long _Chips)
	{
		PokerTable table = PokerHandlers.Find(m_Session.Server, (long)PokerView.Session.Table.ID);
		Assert.True(Quickly(() => EngineHost.RunUntil(() =>
		{
			if (table.Street == PokerTable.HandStreet.None)
				foreach (PokerTable.Seat seat in table.Seats.Where(s => s != null && s.AccountID != Guest.ID))
					seat.Chips = 0;
			return Guest.Chips == _Chips;
		}, 20f)));
	}

	private UserAccount Guest
	{
		get { return m_Session.Server.Accounts.Find((long)Account.instance.ID); }
	}

	private static Poker PokerView
	{
		get { return MultiviewManager.instance.Views.OfType<Poker>().FirstOrDefault(); }
	}

	/// <summary>Opens the hub, taps the play button of its tile T, then _Button (if any) of the dialog that opens.</summary>
	private static void Play<T>(string _Button) where T : UINode
	{
		Assert.True(UIRender.HostTap("button_tournament"));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("tournaments_list") != null, 5f));
		UIRender.HostTapAt(Tile<T>().GetComponentsInChildren<UIButton>().First(b => b.name == "button_play").RectInWCS.center);
		if (_Button == null)
			return;
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode(_Button) != null, 5f));
		Assert.True(UIRender.HostTap(_Button));
	}

	/// <summary>Waits for the tournament table, runs _Test, then closes the dialogs and leaves the table, back to the lobby.</summary>
	private static void AtTournamentTable(Action _Test)
	{
		try
		{
			Assert.True(EngineHost.RunUntil(() => PokerView != null && PokerView.Session != null && PokerView.Session.Tournament, 10f));
			_Test();
		}
		finally
		{
			CloseDialogs();
			if (PokerView != null)
				PokerView.QuitToMenu(true, false);
			Assert.True(EngineHost.RunUntil(() => PokerView == null && UIRender.HostFindNode("button_playnow") != null, 10f));
		}
	}

	private static T Tile<T>(Func<T, bool> _Which = null) where T : UINode
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(t => t.gameObject.activeInHierarchy && (_Which == null || _Which(t)));
	}

	/// <summary>The result shows as its notification once the table is left (EventManager): closes it.</summary>
	private static void CloseResult()
	{
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("UIDialogNotification") != null, 5f));
		Assert.True(UIRender.HostTap("Window_NotificationDialog/button_close"));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("UIDialogNotification") == null, 5f));
	}

	/// <summary>Closes the open dialogs with their close buttons.</summary>
	private static void CloseDialogs()
	{
		while (UIRender.HostTap("button_close"))
			EngineHost.RunUntil(() => false, 0.5f);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("button_close") == null, 5f));
	}
}
