using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>
/// Roulette (J8): from the lobby to a table and back against the game server's stand-in; the cells' bet hash and payout rule.
/// </summary>
[Collection("Session")]
public class RouletteTests
{
	/// <summary>Where GUITutorial keeps the player's tutorial step.</summary>
	private const string TUTORIAL_STEP = "TUTORIAL_CURRENT_ACTION_KEY";
	private readonly NetworkSession m_Session;

	public RouletteTests(NetworkSession _Session)
	{
		m_Session = _Session;
	}

	/// <summary>
	/// J8 (and J4 for roulette): with roulette chosen in the lobby, play now asks for a table (ROULETTE_PLAYNOW), joins it
	/// with the table's buy-in from the balance (ROULETTE_JOIN) and opens the table scene with the player seated, its chips
	/// those of the table's category; a round won through its payout into the next round; leaving gives the seat's chips back.
	/// </summary>
	[Fact]
	public void PlayNowJoinsATableFromTheLobby()
	{
		long id = (long)Account.instance.ID;
		UserAccount account = m_Session.Server.Accounts.Find(id);
		long chips = account.Chips;
		AtTable((roulette, table, manual) =>
		{
			RouletteTable.Seat seat = table.FindSeat(id);
			Assert.Equal((ulong)table.ID, roulette.Session.Table.ID);
			Assert.Equal(chips - (long)seat.TableChips, account.Chips);
			// The table seats the player with the chips it joined with.
			Assert.Equal(seat.TableChips, manual.Money);
			Assert.Equal(table.Category.Chips, roulette.ChipCategories());
			// The green chip chosen by a tap on its button beside the layout, then one bet of it tapped on 0 and on each dozen
			// (the table hands the taps to PlayerManual.Select, which hit-tests both): whatever is drawn, the spin wins.
			TapAt(roulette, roulette.transform.Find("ChipButtons/choose_green").position);
			Assert.Equal(ChipType.Green, roulette.GUIControlBar.SelectedChipType);
			double chip = roulette.GetChipCostByType(ChipType.Green);
			TapCell(roulette, CellType.Number0);
			for (int dozen = 0; dozen < 3; ++dozen)
				TapCell(roulette, Enumerable.Range(12 * dozen + 1, 12).Select(n => Cell.IntToType(n)).ToArray());
			Assert.Equal(4 * chip, manual.TotalBet);
			double before = manual.Money + manual.TotalBet;
			long spin = table.SpinID;
			// The bar's spin confirms the bets: the stand-in spins and pays them.
			Assert.True(PressBar("spin"));
			Assert.True(EngineHost.RunUntil(() => table.SpinID != spin, 20f));
			double won = table.LastNumber == 0 ? chip * 36 : chip * 3;
			Assert.Equal(before - 4 * chip + won, seat.TableChips);
			// The payout shows the number on the board, the win and, its counter run, the stand-in's balance on the info bar.
			string win = Utility.StringFormat(Language.Get("GAME_TOTAL_WIN"), won).ToUpper();
			string balance = Utility.StringFormat(Language.Get("GAME_BALANCE"), seat.TableChips.ToString("C", Utility.CurrencyFormatInfo)).ToUpper();
			Assert.True(EngineHost.RunUntil(() => manual.Money == seat.TableChips && roulette.TabloNum.Number == Cell.IntToType(table.LastNumber) && InfoBarText("TotalWin") == win && InfoBarText("Balance") == balance, 30f));
			// The next round takes bets again.
			Assert.True(EngineHost.RunUntil(() => roulette.IsBetstate() && manual.CanMakeBets(), 30f));
			TapCell(roulette, CellType.Number17);
			Assert.True(EngineHost.RunUntil(() => seat.Bets.ContainsKey(Cell.GetHashForCellTypes(CellType.Number17)), 5f));
			chips += (long)(won - 4 * chip);
		});
		Assert.Equal(chips, account.Chips);
	}

	/// <summary>
	/// Clear-last and clear from the control bar (J8): undo takes the last bet back (ROULETTE_CANCELBETS with its
	/// negated amount), clear all the rest (-a1); the seat at the stand-in holds what the client shows.
	/// </summary>
	[Fact]
	public void ClearLastAndClearAllFromTheControlBar()
	{
		AtTable((roulette, table, manual) =>
		{
			RouletteTable.Seat seat = table.FindSeat((long)Account.instance.ID);
			double money = manual.Money;
			TapCell(roulette, CellType.Number17);
			TapCell(roulette, CellType.Number18);
			// The last on the racetrack's sector of 20 (the announce branch of PlayerManual.Select).
			TapAt(roulette, roulette.AnonceTrackList[(int)CellType.Number20].transform.position);
			double stake = manual.TotalBet / 3;
			Assert.True(EngineHost.RunUntil(() => seat.Bets.Count == 3, 5f));

			Assert.True(EngineHost.RunUntil(() => PressBar("cancel"), 5f));
			Assert.Equal(2 * stake, manual.TotalBet);
			Assert.True(EngineHost.RunUntil(() => seat.Bets.Count == 2 && !seat.Bets.ContainsKey(Cell.GetHashForCellTypes(CellType.Number20)), 5f));

			Assert.True(PressBar("clearall"));
			Assert.Equal(0.0, manual.TotalBet);
			Assert.Equal(money, manual.Money);
			Assert.True(EngineHost.RunUntil(() => seat.Bets.Count == 0 && seat.TableChips == money, 5f));
			// With nothing placed both buttons stand inactive.
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("ControlBar/clearall/active") == null
				&& UIRender.HostFindNode("ControlBar/cancel/active") == null, 5f));
		});
	}

	/// <summary>
	/// The bet limits (Roulette.BetErrorCode, PlayerManual's checks) at the play-now table (category 2: straight bets
	/// 10..1000, dozens from 50; buy-in 1000): a chip past the room left on a cell bets the rest, a full cell takes
	/// MAX_CELL_LIMIT, a chip under the cell's minimum MIN_CELL_LIMIT (both shown by the tutorial's balloon), a chip past
	/// the chips left PLAYER_MONEY_LIMIT (the add-chips dialog); the refused bets reach neither the seat nor the stand-in.
	/// </summary>
	[Fact]
	public void BetLimitsTakeTheCodesRefusals()
	{
		AtTable((roulette, table, manual) =>
		{
			RouletteTable.Seat seat = table.FindSeat((long)Account.instance.ID);
			// The 10 chip on the first dozen (from 50).
			roulette.GUIControlBar.SelectedChipType = ChipType.Red;
			TapCell(roulette, Enumerable.Range(1, 12).Select(n => Cell.IntToType(n)).ToArray());
			AssertBalloon("GAME_TUTORIAL_MIN_CELL_BET", 50);
			roulette.GUIControlBar.SelectedChipType = ChipType.Blue;
			for (int i = 0; i < 3; ++i)
				TapCell(roulette, CellType.Number17);
			Assert.Equal(300.0, manual.TotalBet);
			// The 1000 chip on the 700 left on the cell bets 700, then the cell is full.
			roulette.GUIControlBar.SelectedChipType = ChipType.Purple;
			TapCell(roulette, CellType.Number17);
			Assert.Equal(1000.0, manual.TotalBet);
			TapCell(roulette, CellType.Number17);
			AssertBalloon("GAME_TUTORIAL_MAX_CELL_BET", 1000);
			// No chips left: the dialog to add chips to the table.
			roulette.GUIControlBar.SelectedChipType = ChipType.Blue;
			TapCell(roulette, CellType.Number18);
			Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIChipsBuyInGame>() != null, 5f));
			Assert.True(UIRender.HostTap("Window_NotificationDialog/button_close"));
			Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIChipsBuyInGame>() == null, 5f));
			Assert.Equal(1000.0, manual.TotalBet);
			Assert.True(EngineHost.RunUntil(() => seat.Bets.Count == 1 && seat.Bets[Cell.GetHashForCellTypes(CellType.Number17)] == 1000, 5f));
		});
	}

	/// <summary>_Play at the play-now table, then leave it.</summary>
	private void AtTable(Action<Roulette, RouletteTable, PlayerManual> _Play, bool _TutorialDone = true)
	{
		// A player who has done the tutorial (TutorialRunsItsGuidedRound runs it).
		if (_TutorialDone)
			PlayerPrefsController.SetInt(TUTORIAL_STEP, (int)GUITutorial.TutorialAction.FINISH);
		RouletteTable table;
		PlayerManual manual;
		Roulette roulette = PlayNow(out table, out manual);
		try
		{
			_Play(roulette, table, manual);
		}
		finally
		{
			Leave(roulette, table);
		}
	}

	/// <summary>
	/// The roulette tutorial (J34) where the code starts it: at the first table of a new player with more than 20 s of
	/// betting left, GUITutorial's guided round takes over (TutorialMode), its finger picks a chip, places the sample
	/// bets and spins: the spin confirms the table's round at the stand-in and ends the guided part.
	/// </summary>
	[Fact]
	public void TutorialRunsItsGuidedRound()
	{
		PlayerPrefsController.SetInt(TUTORIAL_STEP, (int)GUITutorial.TutorialAction.TUTORIAL_ENTRY);
		AtTable((roulette, table, manual) =>
		{
			long spin = table.SpinID;
			Assert.True(EngineHost.RunUntil(() => roulette.TutorialMode && UIRender.HostFindNode("tutorial_logo/tutorial_text") != null, 5f));
			Assert.Equal(Language.Get("MAIN_FLOATING_TUTORIAL"), ((UIText)UIRender.HostFindNode("tutorial_logo/tutorial_text")).Text);
			// The finger plays the steps by itself: about half a minute of sample bets, then the spin.
			Assert.True(EngineHost.RunUntil(() => !roulette.TutorialMode, 60f));
			Assert.Equal(GUITutorial.TutorialAction.REPEAT, roulette.GUITutorial.CurrentAction);
			Assert.True(EngineHost.RunUntil(() => table.SpinID != spin, 5f));
			Assert.Equal(0.0, manual.TotalBet);
		}, false);
	}

	/// <summary>Play now from the roulette lobby, up to the seated player's first betting time.</summary>
	private Roulette PlayNow(out RouletteTable _Table, out PlayerManual _Manual)
	{
		long id = (long)Account.instance.ID;
		// What the lobby's game selector commits when roulette is chosen.
		Account.instance.CurrentGame = GameID.ROULETTE;
		RouletteTable table = null;
		Roulette roulette = null;
		try
		{
			Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("lobby_roulette_table_button") != null, 10f));
			((UIButton)UIRender.HostFindNode("button_playnow")).Press();
			Assert.True(EngineHost.RunUntil(() => (table = RouletteHandlers.Tables(m_Session.Server).FirstOrDefault(t => t.FindSeat(id) != null)) != null
				&& (roulette = UnityEngine.Object.FindObjectOfType<Roulette>()) != null && roulette.Session != null, 15f));
			// A table joined near the end of its spin closes the betting at once (EndPlay): the test bets in the next one.
			Assert.True(EngineHost.RunUntil(() => roulette.IsBetstate() && roulette.Players.OfType<PlayerManual>().Any(p => p.CanMakeBets())
				&& roulette.Timer.Duration - roulette.Timer.Timeout > 8f, 50f));

		}
		finally
		{
			Account.instance.CurrentGame = GameID.POKER;
		}
		_Table = table;
		_Manual = roulette.Players.OfType<PlayerManual>().Single();
		return roulette;
	}

	/// <summary>A tap on the screen over the cell of _Types with the selected chip.</summary>
	private static void TapCell(Roulette _Roulette, params CellType[] _Types)
	{
		TapAt(_Roulette, _Roulette.FindCellByTypes(_Types).transform.position);
	}

	/// <summary>A tap on the screen where the table's camera shows the world point _Position.</summary>
	private static void TapAt(Roulette _Roulette, Vector3 _Position)
	{
		UIRender.HostTapAt(UICamera.ScreenToUI(_Roulette.GUICamera.Camera.WorldToScreenPoint(_Position)));
	}

	/// <summary>The tutorial's balloon shows the bet error _Key with the limit _Amount.</summary>
	private static void AssertBalloon(string _Key, double _Amount)
	{
		string text = Utility.StringFormat(Language.Get(_Key), _Amount.ToString("C", Utility.CurrencyFormatInfo));
		Assert.True(EngineHost.RunUntil(() => UIRender.HostFindNode("Tutorial/tutorial_window/text") is UIText
			&& ((UIText)UIRender.HostFindNode("Tutorial/tutorial_window/text")).Text == text, 5f), text);
	}

	/// <summary>The text of the info bar's label _Name; null when the bar shows none.</summary>
	private static string InfoBarText(string _Name)
	{
		UIText label = UIRender.HostFindNode("InfoBar/info_bar/" + _Name) as UIText;
		return label != null ? label.Text : null;
	}

	/// <summary>Presses the control bar's button _Name when it is active; false when it is not.</summary>
	private static bool PressBar(string _Name)
	{
		UIButton button = UIRender.HostFindNode("ControlBar/" + _Name + "/active") as UIButton;
		if (button == null)
			return false;
		button.Press();
		return true;
	}

	/// <summary>Leaves the table from its menu and waits for the lobby.</summary>
	private void Leave(Roulette _Roulette, RouletteTable _Table)
	{
		long id = (long)Account.instance.ID;
		_Roulette.QuitToMenu();
		Assert.True(EngineHost.RunUntil(() => _Table.FindSeat(id) == null && UnityEngine.Object.FindObjectOfType<Roulette>() == null
			&& UIRender.HostFindNode("button_playnow") != null, 10f));
	}

	/// <summary>
	/// The multiplayer side of the roulette lobby (J3, J5): with multiplayer chosen, the lobby lists the stand-in's
	/// tables (ROULETTE_SHOWTABLES); watching one (ROULETTE_OBSERVE) opens its scene without a seat.
	/// </summary>
	[Fact]
	public void MultiplayerListAndWatchATable()
	{
		Account.instance.CurrentGame = GameID.ROULETTE;
		UILobbyControllerRoulettist lobby = null;
		try
		{
			Assert.True(EngineHost.RunUntil(() => (lobby = UnityEngine.Object.FindObjectOfType<UILobbyControllerRoulettist>()) != null, 10f));
			// What the lobby's multiplayer toggle calls.
			lobby.UpdateGameMode(UILobbyController.GameMode.MultiPlay);
			UIBaseTableView view = null;
			Assert.True(EngineHost.RunUntil(() => (view = UnityEngine.Object.FindObjectsOfType<UIBaseTableView>()
				.FirstOrDefault(v => v.TableInfo is RouletteTableInfo && v.TableInfo.ID != ulong.MaxValue)) != null, 10f));
			RouletteTable table = RouletteHandlers.Tables(m_Session.Server).Single(t => (ulong)t.ID == view.TableInfo.ID);
			Assert.Equal((int)Account.instance.RouletteTypeChoose, table.Type);

			view.GetComponentsInChildren<UIButton>(true).First(b => b.name == "lobby_view_button").Press();
			Roulette roulette = null;
			// The control bar comes with the end of Roulette.Init: a table left before that would still take the table's events.
			Assert.True(EngineHost.RunUntil(() => (roulette = UnityEngine.Object.FindObjectOfType<Roulette>()) != null && roulette.GUIControlBar != null, 15f));
			Assert.Equal(view.TableInfo.ID, roulette.Session.Table.ID);
			Assert.True(roulette.Session.Spectate);
			Assert.Null(table.FindSeat((long)Account.instance.ID));

			roulette.QuitToMenu();
			Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<Roulette>() == null && UIRender.HostFindNode("button_playnow") != null, 10f));
		}
		finally
		{
			if (lobby != null)
				lobby.UpdateGameMode(UILobbyController.GameMode.SinglePlay);
			Account.instance.CurrentGame = GameID.POKER;
		}
	}

	private static Cell MakeCell(params int[] _Numbers)
	{
		// Kept inactive: a cell outside a table runs no frames.
		GameObject holder = new GameObject("cell");
		holder.SetActive(false);
		Cell cell = holder.AddComponent<Cell>();
		cell.Init(null, _Numbers.Select(n => Cell.IntToType(n)).ToArray(), 0, new BetMinMax());
		return cell;
	}

	/// <summary>The bet hash (bit n for number n, 00 as bit 37) both ways, as CREATEBETS and the bets events carry it.</summary>
	[Fact]
	public void BetHashGoesBothWays()
	{
		Assert.Equal(0x6UL, Cell.GetHashForCellTypes(CellType.Number1, CellType.Number2));
		Assert.Equal(1UL << 37, Cell.GetHashForCellTypes(CellType.Number00));
		CellType[] basket = { CellType.Number0, CellType.Number00, CellType.Number1, CellType.Number2, CellType.Number3 };
		Assert.Equal(basket.OrderBy(t => t), Cell.GetCellTypesByHash(Cell.GetHashForCellTypes(basket)).OrderBy(t => t));
		Assert.Equal(Cell.IntToType(36), Cell.GetCellTypesByHash(1UL << 36).Single());
	}

	/// <summary>Cell.CountWin for each bet kind: (36 - n) / n times the stake for a bet on n numbers covering the number drawn, else 0.</summary>
	[Fact]
	public void CountWinPaysEachBetKind()
	{
		int[][] kinds = { new[] { 1, 35 }, new[] { 2, 17 }, new[] { 3, 11 }, new[] { 4, 8 }, new[] { 5, 6 }, new[] { 6, 5 }, new[] { 12, 2 }, new[] { 18, 1 } };
		foreach (int[] kind in kinds)
		{
			Cell cell = MakeCell(Enumerable.Range(1, kind[0]).ToArray());
			Assert.Equal(10.0 * kind[1], cell.CountWin(10, Cell.IntToType(kind[0])));
			Assert.Equal(0.0, cell.CountWin(10, Cell.IntToType(kind[0] + 1)));
			UnityEngine.Object.DestroyImmediate(cell.gameObject);
		}
	}
}
