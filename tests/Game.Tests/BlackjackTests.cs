using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using SCard = GameServer.BlackjackTable.Card;

/// <summary>
/// J9 blackjack: the table opened by the lobby's play now, rounds through the control bar, PlayerManualBlackjack
/// and the round classes against the server stand-in's table (whose shoe the tests stack).
/// </summary>
[Collection("Session")]
public class BlackjackTests
{
	private readonly NetworkSession m_Session;
	private GameID m_Game;

	public BlackjackTests(NetworkSession _Session)
	{
		m_Session = _Session;
		// The stand-in's hands stand by themselves after this long: more than a loaded test machine needs to tap.
		BlackjackTable.DecisionTimeoutMs = BlackjackTable.InsuranceTimeoutMs = 60000;
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected, 10f));
	}

	/// <summary>J9: play now seats the account; a min bet, the deal, stand from the bar; the screen shows the hands and the win, the seat's chips grow by it.</summary>
	[Fact]
	public void PlayNowBetDealStandPaysOut()
	{
		// Player 10 + 9, dealer 10 + 7 (hole).
		Round(new[] { 10, 10, 9, 7 }, (player, chips) =>
		{
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("dec_buttons/stand/active") != null, 15f));
			Assert.Equal("19", HandText("place " + player.PlaceIndex + " hand 1"));
			Assert.True(UIRender.HostTap("dec_buttons/stand/active"));
			Assert.True(EngineHost.RunUntil(() => HandText("place " + player.PlaceIndex + " hand 1").StartsWith("WIN"), 15f));
			Assert.Equal("17", HandText("dealer"));
			Assert.True(EngineHost.RunUntil(() => player.Money == chips + 5, 10f));
		});
	}

	/// <summary>
	/// The decisions a hand allows are the ones the bar offers: insurance (yes) when the dealer shows an ace, split on
	/// a pair and not again on a split hand, double, hit; the seat's chips follow the stakes and payouts.
	/// </summary>
	[Fact]
	public void InsuranceSplitDoubleHitAsOffered()
	{
		// Player 8 8, dealer ace + 5; split hands 8+3 and 8+10; double 9 (20), hit 2 (20); dealer 10 10 (bust).
		Round(new[] { 8, 14, 8, 5, 3, 10, 9, 2, 10, 10 }, (player, chips) =>
		{
			string hand1 = "place " + player.PlaceIndex + " hand 1", hand2 = "place " + player.PlaceIndex + " hand 2";
			Tap("ins_buttons/AcceptInsurance/active");
			Tap("dec_buttons/split/active");
			Assert.True(EngineHost.RunUntil(() => HandText(hand1) == "11" && HandText(hand2) == "18", 20f));
			Tap("dec_buttons/repeat/active");
			Assert.True(EngineHost.RunUntil(() => HandText(hand1) == "20" && UIRender.HostFindNode("dec_buttons/hit/active") != null, 20f));
			Assert.Null(UIRender.HostFindNode("dec_buttons/split/active"));
			Tap("dec_buttons/hit/active");
			Assert.True(EngineHost.RunUntil(() => HandText(hand2) == "20", 10f));
			Tap("dec_buttons/stand/active");
			// Stakes 5 + 2.5 insurance + 5 split + 5 double; back 20 + 10, the insurance is lost.
			Assert.True(EngineHost.RunUntil(() => HandText(hand2).StartsWith("WIN") && player.Money == chips + 12.5, 15f));
		});
	}

	/// <summary>Insurance no, then surrender (which the bar does not show) through PlayerManualBlackjack: half the bet comes back; no split on 10 6.</summary>
	[Fact]
	public void InsuranceNoThenSurrender()
	{
		Round(new[] { 10, 14, 6, 9 }, (player, chips) =>
		{
			Tap("ins_buttons/DeclineInsurance/active");
			Assert.True(EngineHost.RunUntil(() => (player.Actions & BlackjackPlayerAction.Surrender) != 0, 10f));
			Assert.Null(UIRender.HostFindNode("dec_buttons/split/active"));
			player.Surrender();
			Assert.True(EngineHost.RunUntil(() => player.Money == chips - 2.5, 15f));
		});
	}

	/// <summary>
	/// The bets built on the bar are the bets dealt: min then double (which takes max's place) deals 10; remove all
	/// gives max back, and max deals the table's limit, its label over the seat; repeat offers the last bet.
	/// </summary>
	[Fact]
	public void BetsBuiltOnTheBarAreDealt()
	{
		Blackjack table = Open();
		try
		{
			PlayerManualBlackjack player = table.ManualPlayer;
			Server(table).StackShoe(new[] { 10, 10, 10, 7, 10, 10, 10, 7 }.Select(v => new SCard(3, v)));
			Bet(player);
			Tap("bet_buttons_with_raise/double/active");
			Assert.Equal(10d, player.CurrentBet);
			Confirm(player);
			player.Stand();
			Assert.True(EngineHost.RunUntil(() => player.RepeatBetAvaible(), 20f));
			Assert.Equal(10d, player.LastBet);
			Bet(player);
			player.RemoveAll();
			Assert.False(player.DealAvaible());
			double chips = player.Money;
			Tap("\"" + Language.Get("BLACKJACK_BET_MAX") + "\n500\"");
			Assert.Equal(500d, player.CurrentBet);
			Assert.False(player.DoubleBetAvaible());
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("stack_values/stack_" + player.PlaceIndex + "_1") != null, 5f));
			Rect seat = new Rect(), label = UIRender.HostFindNode("stack_values/stack_" + player.PlaceIndex + "_1").RectInWCS;
			Assert.True(table.GetRectForPlayer(player, ref seat));
			Assert.True(UICamera.viewPort.Contains(label.position) && UICamera.viewPort.Contains(label.position + label.size) && label.yMax <= seat.yMin, label + " " + seat);
			Assert.Equal(seat.center.x, label.center.x, 1);
			Confirm(player);
			Assert.True(EngineHost.RunUntil(() => player.Money == chips - 500, 5f));
			player.Stand();
			Assert.True(EngineHost.RunUntil(() => player.RepeatBetAvaible(), 20f));
			player.RepeatBet();
			Assert.Equal(500d, player.CurrentBet);
		}
		finally
		{
			Leave(table);
		}
	}

	/// <summary>Play now with less than the table's buy-in: IsEnoughChips refuses with its dialog, nothing is joined.</summary>
	[Fact]
	public void PlayNowWithTooFewChipsIsRefused()
	{
		double amount = Account.instance.Info.Amount;
		Account.instance.Info.Amount = 10;
		CloseGameSelector();
		m_Game = Account.instance.CurrentGame;
		Account.instance.CurrentGame = GameID.BLACKJACK;
		try
		{
			Assert.True(EngineHost.RunUntil(() => UIRender.HostTap("button_playnow"), 10f));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("text_page/title") != null, 10f));
			Assert.Equal(Language.Get("NOT_ENOUGH_CHIPS_TITLE"), ((UIText)UIRender.HostFindNode("text_page/title")).Text);
			Assert.True(UIRender.HostTap("text_page/button_0"));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("text_page/title") == null, 5f));
			Assert.Null(UnityEngine.Object.FindObjectOfType<Blackjack>());
			Assert.True(BlackjackHandlers.Tables(m_Session.Server).All(t => t.SeatedCount == 0));
		}
		finally
		{
			Account.instance.Info.Amount = amount;
			Account.instance.CurrentGame = m_Game;
		}
	}

	/// <summary>BlackjackHandInfo reads the decisions the server allows into Actions (none without DECISIONS) and shows the banners of special hands.</summary>
	[Fact]
	public void HandInfoReadsAllowedDecisionsAndBanners()
	{
		BlackjackHandInfo hand = new BlackjackHandInfo(XElement.Parse("<HAND NUMBER=\"2\" BET=\"5\" VALUE_SOFT=\"16\" STATE=\"PLAYING\"><CARDS><CARD SUITE=\"1\" VALUE=\"8\"/><CARD SUITE=\"2\" VALUE=\"8\"/></CARDS>"
			+ "<DECISIONS BET=\"0\" SURRENDER=\"1\" STAND=\"1\" HIT=\"1\" DOUBLE=\"0\" SPLIT=\"1\" INSURE=\"0\"/></HAND>"));
		Assert.Equal(BlackjackPlayerAction.Surrender | BlackjackPlayerAction.Stand | BlackjackPlayerAction.Hit | BlackjackPlayerAction.Split, hand.Actions);
		Assert.Equal(-1d, hand.Payout);
		Assert.Equal("16", hand.GetLocalizedValueStr());
		BlackjackHandInfo natural = new BlackjackHandInfo(XElement.Parse("<HAND NUMBER=\"1\" BET=\"5\" BET_PAYOUT=\"12.5\" VALUE_SOFT=\"21\" STATE=\"BJ\"><CARDS><CARD SUITE=\"1\" VALUE=\"14\"/><CARD SUITE=\"1\" VALUE=\"13\"/></CARDS></HAND>"));
		Assert.Equal(BlackjackPlayerAction.None, natural.Actions);
		Assert.Equal(Language.Get("BLACKJACK_BANNER_BJ"), natural.GetLocalizedValueStr());
	}

	/// <summary>J12 at the table: a free seat's invite button stands at its seat inside the view; a tap on it opens the invitation to the table.</summary>
	[Fact]
	public void FreeSeatsInviteButtonOpensTheInvitation()
	{
		Blackjack table = Open();
		try
		{
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("invite_button") != null, 5f));
			Assert.True(UICamera.viewPort.Contains(UIRender.HostFindNode("invite_button").RectInWCS.center));
			Assert.True(UIRender.HostTap("invite_button"));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("frame_invite") is UITableInvite, 5f));
			Assert.True(UIRender.HostTap("window_invite/button_close"));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("frame_invite") == null, 5f));
		}
		finally
		{
			Leave(table);
		}
	}

	#region Helpers
	/// <summary>Opens a table, stacks the shoe (in dealing order), bets the min and deals; _Decide plays the hand (with the seat's chips before the bet); leaves.</summary>
	private void Round(int[] _Shoe, Action<PlayerManualBlackjack, double> _Decide)
	{
		Blackjack table = Open();
		try
		{
			PlayerManualBlackjack player = table.ManualPlayer;
			double chips = player.Money;
			Server(table).StackShoe(_Shoe.Select(v => new SCard(1, v)));
			Bet(player);
			Confirm(player);
			_Decide(player, chips);
		}
		finally
		{
			Leave(table);
		}
	}

	/// <summary>Closes the game selector that the first lobby opens.</summary>
	private static void CloseGameSelector()
	{
		if (UIRender.HostFindNode("game_selector/close") != null)
		{
			Assert.True(UIRender.HostTap("game_selector/close"));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
		}
	}

	/// <summary>Taps a button of the bar once the round offers it.</summary>
	private static void Tap(string _Path)
	{
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode(_Path) != null, 20f), _Path);
		Assert.True(UIRender.HostTap(_Path));
	}

	/// <summary>
	/// The lobby's play now in the blackjack lobby opens a table and seats the account. The game selector that the
	/// first lobby opens is closed first; the game is switched back on leaving.
	/// </summary>
	private Blackjack Open()
	{
		CloseGameSelector();
		m_Game = Account.instance.CurrentGame;
		Account.instance.CurrentGame = GameID.BLACKJACK;
		Assert.True(EngineHost.RunUntil(() => UIRender.HostTap("button_playnow"), 10f));
		Blackjack table = null;
		Assert.True(EngineHost.RunUntil(() => (table = UnityEngine.Object.FindObjectOfType<Blackjack>()) != null && table.ManualPlayer != null, 15f));
		return table;
	}

	private BlackjackTable Server(Blackjack _Table)
	{
		return BlackjackHandlers.Tables(m_Session.Server).First(t => t.ID == (long)_Table.TableInfo.ID);
	}

	/// <summary>The min bet once the bets round takes it, tapped on the bar's button (the front one named max), which lies inside the view.</summary>
	private static void Bet(PlayerManualBlackjack _Player)
	{
		Rect button = new Rect();
		Assert.True(EngineHost.RunUntil(() => _Player.BetAvaible(_Player.MinBetValue()) && UIRender.HostFindNode("bet_buttons_with_raise/max/active") != null
			&& UICamera.viewPort.Contains((button = UIRender.HostFindNode("bet_buttons_with_raise/max/active").RectInWCS).position) && UICamera.viewPort.Contains(button.position + button.size), 20f), button.ToString());
		Assert.True(UIRender.HostTap("bet_buttons_with_raise/max/active"));
		Assert.True(EngineHost.RunUntil(() => _Player.DealAvaible(), 5f));
	}

	/// <summary>
	/// Confirms the bet built as the player does: the raise button opens the slider at it, showing its amount; a second
	/// tap confirms it, and the hand is dealt for it.
	/// </summary>
	private static void Confirm(PlayerManualBlackjack _Player)
	{
		double bet = _Player.CurrentBet;
		Tap("bet_buttons_with_raise/active");
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("raise_control/transfer_value_unpressed/button_confirm") != null, 5f));
		Assert.Equal(Utility.StringFormat(Language.Get("BLACKJACK_PANEL_BET"), Utility.ToDisplayCurrencyString(bet, _ShortenedM: true)), ((UIButton)UIRender.HostFindNode("raise_control/transfer_value_unpressed/button_confirm")).Text);
		Tap("bet_buttons_with_raise/active");
		Assert.True(EngineHost.RunUntil(() => (_Player.Actions & BlackjackPlayerAction.Stand) != 0 || (_Player.Actions & BlackjackPlayerAction.Insurance) != 0, 10f));
		Assert.Equal(bet, _Player.BjInfo.Hands[0].Amount);
	}

	/// <summary>The status text the screen shows for a hand ("dealer", "place 0 hand 1" ...).</summary>
	private static string HandText(string _Hand)
	{
		UINode node = UIRender.HostFindNode("hand_info/" + _Hand);
		return node != null ? ((UIText)node).Text : null;
	}

	/// <summary>
	/// Leaves the table back to the lobby by the table's own leave button (a seated player confirms): the seat is freed
	/// and its chips are back in the balance the lobby shows.
	/// </summary>
	private void Leave(Blackjack _Table)
	{
		BlackjackTable server = Server(_Table);
		UserAccount account = m_Session.Server.Accounts.Find((long)Account.instance.ID);
		long balance = account.Chips + (long)(_Table.ManualPlayer != null ? _Table.ManualPlayer.Money : 0);
		Assert.True(UIRender.HostTap("leave_button/active"));
		if (!_Table.Spectate)
			Tap("leave_table_question/yes_button");
		Assert.True(EngineHost.RunUntil(() => server.SeatedCount == 0, 5f));
		Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<Blackjack>() == null && UIRender.HostFindNode("button_playnow") != null, 10f));
		Assert.Equal(balance, account.Chips);
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Amount == balance, 5f));
		Assert.Equal(balance.ToString("N0"), ((UIText)UIRender.HostFindNode("main_profile_avatar_node/data/data/amount")).Text);
		Account.instance.CurrentGame = m_Game;
	}
	#endregion
}
