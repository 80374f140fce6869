using System;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// The store (J16) and free chips (J17) from the lobby: the menu bar's store button opens MenuStore, whose
/// pages list the tiers of the stand-in's store lists; a tier's buy button goes through PaymentManager to the
/// billing stand-in (money) or to the game server (BUYITEM, coins).
/// </summary>
[Collection("Session")]
public class StoreTests : IDisposable
{
	private readonly NetworkSession m_Session;

	public StoreTests(NetworkSession _Session)
	{
		m_Session = _Session;
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected && UIRender.HostFindNode("menu_bar_button_store") != null, 10f));
		// A new player's lobby opens with the game list down; a tap anywhere closes it.
		if (UIRender.HostTap("game_selector/close"))
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
	}

	public void Dispose()
	{
		MenuStore.DestroyDialog();
		// A purchase's user event shows as its notification once the dialogs before it are closed; showing deletes it on the server.
		EngineHost.RunUntil(() =>
		{
			UIDialogModal dialog = UIDialogModal.Find(UIDialogModal.DEFAULT_ID) ?? UIDialogModal.Find("UIDialogNotification");
			if (dialog != null)
				dialog.Remove(false);
			return dialog == null && EventHandlers.Count(m_Session.Server, (long)Account.instance.Info.ID) == 0;
		}, 5f);
		EngineHost.Run(0.1f);
	}

	private UserAccount Me
	{
		get { return m_Session.Server.Accounts.Find((long)Account.instance.Info.ID); }
	}

	/// <summary>Opens the chips page from the lobby and selects the tier titled _Title (the strip's tap area).</summary>
	private void SelectTier(string _Title)
	{
		Assert.True(UIRender.HostTap("menu_bar_button_store"));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("page_chips/group_view/movable/page_1/ResizableNode/tap_area") != null, 10f), UIRender.HostPrintTree());
		for (int i = 0; ; i++)
		{
			string item = "page_chips/group_view/movable/page_" + i + "/ResizableNode/";
			Assert.NotNull(UIRender.HostFindNode(item + "tap_area"));
			UINode title = UIRender.HostFindNode(item + "title") ?? UIRender.HostFindNode(item + "flag");
			if (title == null || title.DisplayText != _Title)
				continue;
			((UIButton)UIRender.HostFindNode(item + "tap_area")).Press();
			EngineHost.Run(0.1f);
			return;
		}
	}

	private static string DialogTitle()
	{
		UINode title = UIRender.HostFindNode(UIDialogModal.DEFAULT_ID + "/window/content/text_page/title");
		return title != null ? title.DisplayText : null;
	}

	private void Buy()
	{
		((UIButton)UIRender.HostFindNode("page_chips/content/store_item/right_group/buy_button")).Press();
	}

	/// <summary>J16: the store lists the stand-in's tiers, money prices as the billing store gives them.</summary>
	[Fact]
	public void StoreOpensFromTheLobbyAndListsTheTiers()
	{
		SelectTier("100 000 chips");
		Assert.Equal("$4.99", UIRender.HostFindNode("page_chips/group_view/movable/page_1/ResizableNode/price").DisplayText);
		Assert.Equal("Button buy $4.99", UIRender.HostFindNode("page_chips/content/store_item/right_group/buy_button/label").DisplayText);
		Assert.NotNull(UIRender.HostFindNode("page_chips/group_view/movable/page_3/ResizableNode/title"));
	}

	/// <summary>J16: a coin-priced tier is bought on the game server: coins go, chips come, the bought notice shows.</summary>
	[Fact]
	public void CoinTierIsBoughtForCoins()
	{
		Assert.True(Account.instance.Info.Gold >= 5);
		double chips = Account.instance.Info.Amount, gold = Account.instance.Info.Gold;
		SelectTier("10 000 chips");
		Buy();
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Gold == gold - 5 && Account.instance.Info.Amount == chips + 10000, 5f));
		Assert.Equal(chips + 10000, Me.Chips);
		Assert.True(EngineHost.RunUntil(() => DialogTitle() == Language.Get("STORE_BOUGHT_DIALOG_TITLE"), 2f));
		Assert.True(UIProcessing.instance == null);
	}

	/// <summary>J16: without the coins the code refuses before anything is sent, and offers the coins store.</summary>
	[Fact]
	public void CoinTierWithoutEnoughCoinsIsRefused()
	{
		SelectTier("50 000 chips");
		double chips = Account.instance.Info.Amount, gold = Account.instance.Info.Gold;
		Assert.True(gold < 20);
		Buy();
		EngineHost.Run(0.5f);
		Assert.Equal(Language.Get("NOT_ENOUGH_COINS_TITLE"), DialogTitle());
		Assert.Equal(gold, Me.Gold);
		Assert.Equal(chips, Me.Chips);
		Assert.True(UIProcessing.instance == null);
	}

	/// <summary>J16: when the server refuses BUYITEM (its coins differ from the client's), the code shows its error.</summary>
	[Fact]
	public void CoinTierRefusedByTheServerShowsTheError()
	{
		Assert.True(Account.instance.Info.Gold >= 5);
		long gold = Me.Gold;
		double chips = Account.instance.Info.Amount;
		Me.Gold = 0;
		try
		{
			SelectTier("10 000 chips");
			Buy();
			Assert.True(EngineHost.RunUntil(() => DialogTitle() == Language.Get("ERROR"), 5f));
			Assert.True(UIProcessing.instance == null);
			Assert.Equal(chips, Account.instance.Info.Amount);
		}
		finally
		{
			Me.Gold = gold;
		}
	}

	/// <summary>J16: the billing stand-in answers a money tier unpaid; the code's failed path credits nothing.</summary>
	[Fact]
	public void MoneyTierUnpaidCreditsNothing()
	{
		string failed = null;
		PurchaseFailedEventHandler onFailed = _Args => failed = _Args.ProductID;
		EventSink.PurchaseFailed += onFailed;
		try
		{
			double chips = Account.instance.Info.Amount;
			SelectTier("500 000 chips");
			Buy();
			Assert.True(EngineHost.RunUntil(() => failed != null, 5f));
			Assert.Equal("chips_500000", failed);
			EngineHost.Run(0.5f);
			Assert.Equal(chips, Account.instance.Info.Amount);
			Assert.Equal(chips, Me.Chips);
			Assert.True(UIProcessing.instance == null);
		}
		finally
		{
			EventSink.PurchaseFailed -= onFailed;
		}
	}

	/// <summary>J16, J19: with no ticket left, the lottery's buy-more buys its tier at the billing stand-in, which answers
	/// unpaid: the connecting overlay ends, no ticket comes, and the lottery stays open.</summary>
	[Fact]
	public void LotteryBuyMoreUnpaidEnds()
	{
		int tickets = Me.LotteryTickets;
		lock (m_Session.Server.Accounts.Sync)
			Me.LotteryTickets = 0;
		UIDialogLottery.Instantiate(true);
		try
		{
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("Lottery/title") != null, 5f));
			Assert.True(UIRender.HostTap("buymore_button"));
			Assert.NotNull(UIProcessing.instance);
			Assert.True(EngineHost.RunUntil(() => UIProcessing.instance == null, 8f), UIRender.HostPrintTree());
			Assert.Equal(0, Me.LotteryTickets);
			Assert.NotNull(UIDialogModal.Find("LotteriDialog"));
		}
		finally
		{
			UIRender.HostTap("LotteriDialog/dialog_pivot/window/button_close");
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("LotteriDialog") == null, 3f));
			lock (m_Session.Server.Accounts.Sync)
				Me.LotteryTickets = tickets;
		}
	}

	/// <summary>J17: the free chips entry's video banner says that no video is available.</summary>
	[Fact]
	public void FreeChipsShowNoVideoAvailable()
	{
		SelectTier("Free");
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("page_chips/content/video_offers/text") != null, 5f));
		Assert.StartsWith("Offer videos unavailable", UIRender.HostFindNode("page_chips/content/video_offers/text").DisplayText);
	}
}
