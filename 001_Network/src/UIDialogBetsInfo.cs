using System;
using UnityEngine;

/// <summary>
/// The roulette help dialog of the control bar: every kind of bet with the numbers it covers, what
/// it pays and the table's limits for it (category BETS of the table info; the roulette's chip
/// range when the table gives none). A win pays 36 / numbers - 1 to one.
/// </summary>
public class UIDialogBetsInfo
{
	#region Constants

	public const string ID = "dialog_bets_info";

	private const float ROW_HEIGHT = 44f;
	private const float TITLE_HEIGHT = 55f;

	/// <summary>The bets of the table: language key of the name, and the numbers covered.</summary>
	private static readonly BetKind[] BETS =
	{
		new BetKind("ROULETTE_BET_STRAIGHT", 1),
		new BetKind("ROULETTE_BET_SPLIT", 2),
		new BetKind("ROULETTE_BET_STREET", 3),
		new BetKind("ROULETTE_BET_CORNER", 4),
		new BetKind("ROULETTE_BET_LINE", 6),
		new BetKind("ROULETTE_BET_DOZEN_COLUMN", 12),
		new BetKind("ROULETTE_BET_EVEN_CHANCE", 18),
	};

	#endregion

	#region Types

	private class BetKind
	{
		public readonly string Name;
		public readonly int Numbers;

		public BetKind(string _Name, int _Numbers)
		{
			Name = _Name;
			Numbers = _Numbers;
		}

		/// <summary>The win per unit staked (35 for a straight bet).</summary>
		public int Payout
		{
			get { return 36 / Numbers - 1; }
		}
	}

	#endregion

	#region Static

	/// <summary>Opens the dialog over the table (the table holds it, so it closes with it).</summary>
	public static UIDialogModal Instantiate(Roulette _Roulette)
	{
		UIDialogModal dialog = null;

		Action close = () =>
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		float height = TITLE_HEIGHT + ROW_HEIGHT * (BETS.Length + 1) + 60f;
		dialog = UIDialogModal.Instantiate(
			ID,
			(UINodeObserver)(_Roulette.IsNotNULL() ? _Roulette : null),
			new UISize(800f, height),
			(Rect _DialogRect) =>
			{
				return UIWindowFrame.Create(null, "window_bets_info", _DialogRect,
					(UINode _Frame, Rect _FrameRect) =>
					{
						CreateContent(_Frame, _FrameRect, _Roulette);
						return _FrameRect;
					},
					close);
			});
		return dialog;
	}

	/// <summary>The title and one row a bet: name, payout, minimum and maximum.</summary>
	private static void CreateContent(UINode _Frame, Rect _Rect, Roulette _Roulette)
	{
		UIText.Create(_Frame, "title", new Rect(_Rect.x, _Rect.y, _Rect.width, TITLE_HEIGHT - 10f),
			Language.Get("ROULETTE_BETS_INFO_TITLE"), UIRender.GetStyle("blackjack_paytable_title"));

		UIStyle headStyle = UIRender.GetStyle("blackjack_paytable_text");
		UIStyle textStyle = UIRender.GetStyle("blackjack_paytable_combination_text");
		float column = _Rect.width / 4f;
		float y = _Rect.y + TITLE_HEIGHT;

		string[] heads = { "ROULETTE_BETS_INFO_BET", "ROULETTE_BETS_INFO_PAYOUT", "ROULETTE_BETS_INFO_MIN", "ROULETTE_BETS_INFO_MAX" };
		for (int i = 0; i < heads.Length; i++)
		{
			UIText.Create(_Frame, "head_" + i, new Rect(_Rect.x + column * i, y, column, ROW_HEIGHT), Language.Get(heads[i]), headStyle);
		}
		y += ROW_HEIGHT;

		for (int row = 0; row < BETS.Length; row++)
		{
			BetKind bet = BETS[row];
			double min, max;
			GetLimits(_Roulette, bet.Numbers, out min, out max);

			string[] cells =
			{
				Language.Get(bet.Name),
				string.Format("{0}:1", bet.Payout),
				min.ToDisplayCurrencyString(),
				max.ToDisplayCurrencyString(),
			};
			for (int i = 0; i < cells.Length; i++)
			{
				UIText.Create(_Frame, "bet_" + row + "_" + i, new Rect(_Rect.x + column * i, y, column, ROW_HEIGHT), cells[i], textStyle);
			}
			y += ROW_HEIGHT;
		}
	}

	/// <summary>
	/// The table's limits for a bet on _Numbers numbers; without them, the roulette's own range.
	/// </summary>
	private static void GetLimits(Roulette _Roulette, int _Numbers, out double _Min, out double _Max)
	{
		_Min = 0;
		_Max = 0;
		if (_Roulette.IsNULL())
			return;

		_Roulette.GetMinMaxBets(out _Min, out _Max);

		RouletteTableInfo table = _Roulette.Session != null ? _Roulette.Session.Table as RouletteTableInfo : null;
		BetMinMax limits;
		if (table != null && table.Category != null && table.Category.Bets != null && table.Category.Bets.TryGetValue(_Numbers, out limits) && limits != null)
		{
			_Min = limits.MinBet;
			_Max = limits.MaxBet;
		}
	}

	#endregion
}
