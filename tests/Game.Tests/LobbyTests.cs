using System;
using System.Linq;
using System.Xml.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby jobs from the lobby of the guest session: the poker table list and its filters (J3), play now (J4),
/// watching a table (J5) and private tables (J7), against the server's stand-in.
/// </summary>
[Collection("Session")]
public class LobbyTests
{
	private readonly NetworkSession m_Session;

	public LobbyTests(NetworkSession _Session)
	{
		m_Session = _Session;
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected && Lobby != null, 10f));
		// The first lobby of an account opens the game selector (MenuBase); a tap beside it closes it.
		if (UIRender.HostTap("game_selector/close"))
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
	}

	private static UILobbyControllerPokerist Lobby
	{
		get { return UnityEngine.Object.FindObjectOfType<UILobbyControllerPokerist>(); }
	}

	private static Poker PokerView
	{
		get { return MultiviewManager.instance.Views.OfType<Poker>().FirstOrDefault(); }
	}

	/// <summary>Runs _Test, then leaves the poker table it opened (LEAVEDESK), back to the lobby.</summary>
	private static void AtTable(Action _Test)
	{
		try
		{
			_Test();
		}
		finally
		{
			EngineHost.RunUntil(() => PokerView != null && PokerView.Session != null, 10f);
			if (PokerView != null)
				PokerView.QuitToMenu(true, false);
			Assert.True(EngineHost.RunUntil(() => PokerView == null && UIRender.HostFindNode("button_playnow") != null, 10f));
		}
	}

	/// <summary>J3: the lobby lists the stand-in's poker tables; the speed filter asks again and lists the fast ones.</summary>
	[Fact]
	public void TableListAndSpeedFilter()
	{
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("table_101") != null, 10f));
		// The card stands in the strip, not half below it over the grid's tiles.
		Assert.Equal(UIRender.HostFindNode("table_list/table_list").RectInWCS.y, UIRender.HostFindNode("table_101").RectInWCS.y);
		try
		{
			Lobby.UpdateSpeed(PokerTableSpeed.Fast);
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("table_101") == null && UIRender.HostFindNode("table_102") != null, 10f));
		}
		finally
		{
			Lobby.UpdateSpeed(PokerTableSpeed.Any);
		}
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("table_101") != null, 10f));
	}

	/// <summary>J3: switching the game (what the game selector commits) lists that game's tables (blackjack:
	/// BLACKJACK_SHOWTABLES).</summary>
	[Fact]
	public void GameSelectorSwitchesTheTableList()
	{
		try
		{
			Account.instance.CurrentGame = GameID.BLACKJACK;
			Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<UILobbyControllerBlackjack>() != null
				&& UnityEngine.Object.FindObjectsOfType<UIBaseTableView>().Any(v => v.TableInfo != null && v.TableInfo.GameID == GameID.BLACKJACK), 10f));
		}
		finally
		{
			Account.instance.CurrentGame = GameID.POKER;
		}
		Assert.True(EngineHost.RunUntil(() => Lobby != null && UIRender.HostFindNode("table_101") != null, 10f));
	}

	/// <summary>J4: the play now button gets a table from the server (PLAYNOW) and seats the guest there.</summary>
	[Fact]
	public void PlayNowSeatsAtATable()
	{
		AtTable(() =>
		{
			Assert.True(UIRender.HostTap("button_playnow"));
			Assert.True(EngineHost.RunUntil(() => PokerView != null && PokerView.Session != null, 10f));
			Assert.False(PokerView.Session.Spectate);
			Assert.Contains(PokerHandlers.Find(m_Session.Server, (long)PokerView.Session.Table.ID).Seats, s => s != null && s.AccountID == (long)Account.instance.ID);
		});
	}

	/// <summary>J5: watching a listed table opens it as a spectator, without a seat.</summary>
	[Fact]
	public void WatchOpensTheTableAsSpectator()
	{
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("table_101") != null, 10f));
		TableInfo table = ((UIBaseTableView)UIRender.HostFindNode("table_101")).TableInfo;
		AtTable(() =>
		{
			TableManager.instance.Observe(table, Lobby.Return, ExternalApp.Location.TABLES, false);
			Assert.True(EngineHost.RunUntil(() => PokerView != null && PokerView.Session != null, 10f));
			Assert.True(PokerView.Session.Spectate);
			Assert.Equal(table.ID, PokerView.Session.Table.ID);
		});
	}

	/// <summary>J7: a private table created with its dialog is joined, then stands in the list.</summary>
	[Fact]
	public void CreatedPrivateTableStandsInTheList()
	{
		ulong id = 0;
		AtTable(() =>
		{
			Lobby.CreatePrivateTable();
			// The dialog's captions show as words, no format placeholder.
			Assert.DoesNotContain("{0}", UIRender.HostPrintTree());
			Assert.True(UIRender.HostTap("button_create"));
			Assert.True(EngineHost.RunUntil(() => PokerView != null && PokerView.Session != null, 10f));
			id = PokerView.Session.Table.ID;
			Assert.True(PokerView.Session.Table.Private);
			Assert.False(PokerView.Session.Spectate);
		});
		Lobby.RefreshTables();
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("table_" + id) != null, 10f));
	}

	/// <summary>J7: without the minimum buy-in the create button offers the store and sends nothing.</summary>
	[Fact]
	public void CreatingWithoutEnoughChipsOffersTheStore()
	{
		UserAccount guest = m_Session.Server.Accounts.Find((long)Account.instance.ID);
		long chips = guest.Chips;
		SetChips(guest, 10);
		try
		{
			int tables = LobbyHandlers.Tables.Count;
			Lobby.CreatePrivateTable();
			Assert.True(UIRender.HostTap("button_create"));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostPrintTree().Contains("Not enough chips title"), 5f));
			Assert.Equal(tables, LobbyHandlers.Tables.Count);
			Assert.True(UIRender.HostTap(UIDialogModal.DEFAULT_ID + "/window/content/text_page/button_0"));
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode(UIDialogModal.DEFAULT_ID) == null, 5f));
		}
		finally
		{
			SetChips(guest, chips);
		}
	}

	/// <summary>Sets the guest's chips on the stand-in and tells the client (BALANCE).</summary>
	private void SetChips(UserAccount _Guest, long _Chips)
	{
		lock (m_Session.Server.Accounts.Sync)
			_Guest.Chips = _Chips;
		XElement balance = new XElement("R", new XElement("P", new XElement("C", new XAttribute("N", "BALANCE"),
			new XElement("M", new XAttribute("AMOUNT", _Chips), new XAttribute("FREEAMOUNT", _Chips)))));
		m_Session.Server.Push(_Guest.ID, balance.ToString(SaveOptions.DisableFormatting));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Amount == _Chips, 5f));
	}
}
