using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Bonuses and progress (J18, J19, J24, J25, J27) through the screens' and managers' own code against the server's stand-in:
/// the daily bonus, the lottery ticket, achievements, the card collection and daily quests (cups: TournamentTests).
/// </summary>
[Collection("Session")]
public class ProgressTests
{
	private readonly NetworkSession m_Session;

	private UserAccount Me
	{
		get { return m_Session.Server.Accounts.Find((long)Account.instance.Info.ID); }
	}

	private long Chips
	{
		get { lock (m_Session.Server.Accounts.Sync) return Me.Chips; }
	}

	public ProgressTests(NetworkSession _Session)
	{
		m_Session = _Session;
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected, 10f));
		if (UIRender.HostTap("game_selector/close"))
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("game_selector/close") == null, 5f));
	}

	/// <summary>Closes the dialog of that root name with its own close button.</summary>
	private static void Close(string _Dialog)
	{
		UINode close = UIRender.HostFindNode(_Dialog + "/button_close") ?? UIRender.HostFindNode(_Dialog).GetComponentsInChildren<UIButton>().First(_Button => _Button.name.Contains("close"));
		Assert.True(UIRender.HostTap(close.NodePath));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode(_Dialog) == null, 3f));
	}

	/// <summary>J18: the dialog claims the bonus of the day and the chips are credited; opened again the same day it claims nothing.</summary>
	[Fact]
	public void DailyBonusIsClaimedOnceADay()
	{
		long before = Chips;
		UIDialogMarathon.Instantiate(false);
		Assert.True(EngineHost.RunUntil(() => Chips > before && Account.instance.Info.Amount == Chips, 5f));
		Assert.False(Account.instance.MarathonInfo.IsPrizeAvailable);
		Close(UIDialogMarathon.ID);

		long claimed = Chips;
		UIDialogMarathon.Instantiate(false);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("marathon") != null, 5f));
		EngineHost.Run(0.5f);
		Assert.Equal(claimed, Chips);
		Close(UIDialogMarathon.ID);

		// A claim sent anyway is refused by the server.
		string error = null;
		GameClient.instance.Send(new Network.Packets.ClaimDailyBonus(false, null, (_Info, _Error) => error = _Error ?? string.Empty));
		Assert.True(EngineHost.RunUntil(() => error != null, 3f));
		Assert.Equal(claimed, Chips);
	}

	/// <summary>J19: each ticket scratched shows its prize and is used; a prize won is credited by the collect button.</summary>
	[Fact]
	public void LotteryTicketsScratchedAreUsedAndAWinIsCredited()
	{
		const int TICKETS = 6;
		lock (m_Session.Server.Accounts.Sync)
			Me.LotteryTickets = TICKETS;
		long before = Chips;
		UIDialogLottery.Instantiate(true);
		for (int tickets = TICKETS; tickets > 0 && Chips == before; tickets--)
		{
			UIScratch scratch = null;
			Assert.True(EngineHost.RunUntil(() => (scratch = (UIScratch)UIRender.HostFindNode("LotteryScratch")) != null && !scratch.Stop && !scratch.Finished, 6f));
			foreach (UIScratch.ScratchGrid grid in scratch.Grids)
				for (float y = grid.Rect.yMin; y <= grid.Rect.yMax; y += UIScratch.BRUSH_RADIUS)
					for (float x = grid.Rect.xMin; x <= grid.Rect.xMax; x += UIScratch.BRUSH_RADIUS)
						scratch.ScratchAt(new Vector2(x, y));
			int left = tickets - 1;
			if (!EngineHost.RunUntil(() => Account.instance.Info.LotteryTicketsNum == left, 1f))
			{
				Assert.Equal(Language.Get("LOTTERY_TICKET_YOU_WIN"), UIRender.HostFindNode("Lottery/title").GetComponent<UILabel>().Text);
				Assert.True(UIRender.HostTap("collect_button"));
			}
			Assert.True(EngineHost.RunUntil(() => Account.instance.Info.LotteryTicketsNum == left, 5f));
		}
		Assert.True(EngineHost.RunUntil(() => Chips > before && Account.instance.Info.Amount == Chips, 3f));
		Close("LotteriDialog");
	}

	/// <summary>J24: the achievements dialog lists the groups; an achievement is refused (and not offered in the profile) until poker hands played reach it, then claimed once.</summary>
	[Fact]
	public void AchievementReachedByPlayIsClaimedOnce()
	{
		ulong id = Catalogue.POKER_HANDS_ACHIEVEMENT;
		UIDialogAllAchievements.Instantiate(Account.instance.Info, GameID.POKER);
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("all_achievements/content/list/draggable/movable/achievement") != null, 5f));
		Close(string.Format(UIDialogAllAchievements.ID, Account.instance.Info.ID));
		long before = Chips;
		AchievementManager.instance.ClaimReward(id);
		EngineHost.Run(0.5f);
		Assert.Equal(before, Chips);
		// The profile's top achievements offer no reward for it yet.
		MenuProfile.Instantiate(UIProfile.PageType.Achievements);
		UIText label = null;
		Assert.True(EngineHost.RunUntil(() => (label = UnityEngine.Object.FindObjectsOfType<UIAchievementIcon>().Where(_Icon => _Icon.Achievement != null && _Icon.Achievement.ID == id).Select(_Icon => _Icon.Parent.GetComponentsInChildren<UIText>().FirstOrDefault(_Text => _Text.name == "claim_reward")).FirstOrDefault()) != null, 5f));
		Assert.NotEqual(Language.Get("WITHDRAW_TICKETS").ToUpperInvariant(), label.Text);
		MenuProfile.DestroyDialog();

		lock (m_Session.Server.Accounts.Sync)
			for (int hand = 0; hand < 5; hand++)
				ProgressHandlers.PokerHandPlayed(Me.ID);
		Achievement[] got = null;
		AchievementManager.RequestAchievements(Account.instance.Info.ID, _All => got = _All, null);
		Assert.True(EngineHost.RunUntil(() => got != null, 5f));
		Assert.True(got.First(_A => _A.ID == id).Achieved);
		AchievementManager.instance.ClaimReward(id);
		Assert.True(EngineHost.RunUntil(() => Chips > before && Account.instance.Info.Amount == Chips, 5f));
		long claimed = Chips;
		AchievementManager.instance.ClaimReward(id);
		EngineHost.Run(0.5f);
		Assert.Equal(claimed, Chips);
	}

	/// <summary>J25: the profile's collections page starts a collection, builds it at once (its coins go) and claims it,
	/// which credits its reward; the page then follows the client's states (claimed, collecting, collected) to the next
	/// collection, ready to start.</summary>
	[Fact]
	public void CollectionStartedBuiltAndClaimedCreditsItsReward()
	{
		Collection collection = null;
		CollectionManager.instance.OnUpdateCollection += (_Collection, _State) => collection = _Collection;
		MenuProfile.Instantiate(UIProfile.PageType.Collection);
		string collected = Language.Get("COLLECTION_COLLECTED_INFO").ToUpperInvariant();
		Assert.True(EngineHost.RunUntil(() => collection != null && Info() == collected, 5f));
		ulong first = collection.TypeID;
		Assert.True(UIRender.HostTap("profile_collections/root/bottom_area/button"));
		Assert.True(EngineHost.RunUntil(() => collection.State == CollectionState.Building && Info() != null && Info() != collected, 5f));
		Assert.True(UIRender.HostTap("profile_collections/root/bottom_area/button"));
		Assert.True(EngineHost.RunUntil(() => collection.State == CollectionState.Built && Info() == Language.Get("COLLECTION_BUILT_INFO").ToUpperInvariant(), 5f));
		Assert.True(EngineHost.RunUntil(() => Account.instance.Info.Gold == Me.Gold, 3f));
		long before = Chips;
		Assert.True(UIRender.HostTap("profile_collections/root/bottom_area/button"));
		Assert.True(EngineHost.RunUntil(() => Chips > before && Account.instance.Info.Amount == Chips, 5f));
		Assert.True(EngineHost.RunUntil(() => collection.State == CollectionState.Collected && collection.TypeID != first && Info() == collected, 5f));
		MenuProfile.DestroyDialog();
	}

	/// <summary>The info text of the collections page's button area (null: none shown).</summary>
	private static string Info()
	{
		UIText info = UIRender.HostFindNode("profile_collections/root/bottom_area/info") as UIText;
		return info != null ? info.Text : null;
	}

	/// <summary>J27: poker hands played finish the hands quest; the list the next login brings (a reconnect) lets the dialog claim it.</summary>
	[Fact]
	public void QuestDoneByPlayIsClaimedFromTheDialog()
	{
		QuestInfo quest = DailyQuestManager.Quests.First(_Quest => _Quest.ID == ProgressHandlers.POKER_HANDS_QUEST);
		lock (m_Session.Server.Accounts.Sync)
			for (long hand = 0; hand < quest.Goal; hand++)
				ProgressHandlers.PokerHandPlayed(Me.ID);
		foreach (Connection connection in m_Session.Server.Connections)
			connection.Close();
		Assert.True(EngineHost.RunUntil(() => !GameClient.instance.IsConnected, 5f));
		Assert.True(EngineHost.RunUntil(() => GameClient.instance.IsConnected && DailyQuestManager.GetUnclaimedQuests() == 1, 15f));

		long before = Chips;
		UIDialogDailyQuests.Instantiate();
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("claim_button") != null, 5f));
		UIRender.HostFindNode("element_0").GetComponent<UIDailyQuest>().Claim();
		Assert.True(EngineHost.RunUntil(() => Chips > before && Account.instance.Info.Amount == Chips, 5f));
		Assert.True(EngineHost.RunUntil(() => DailyQuestManager.GetUnclaimedQuests() == 0, 3f));
		Close(UIDialogDailyQuests.ID);
	}
}
