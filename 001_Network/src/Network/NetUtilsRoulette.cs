using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network
{
	/// <summary>
	/// Reading of roulette bets (BETS/BET of the spin and bets events, see EventNotify). Each node is
	/// <code>&lt;BET PLAYER_ID="player" HASH="64-bit mask of the covered numbers" AMOUNT="stake" PAYOUT="paid, stake included"/&gt;</code>
	/// HASH is the mask the client sends in ROULETTE_CREATEBETS/CONFIRMBETS (bit n for number n,
	/// bit 37 for 00, Cell.GetHashForCellTypes); PAYOUT is 0 or missing before the spin is settled.
	/// </summary>
	public static partial class NetUtils
	{
		/// <summary>
		/// The bets of the nodes; for GameID.ROULETTE each becomes a RouletteBetInfo. Nodes without
		/// a mask are skipped; other games give plain PlayerBetInfo (player id only).
		/// </summary>
		public static PlayerBetInfo[] ParseAllBets(IEnumerable<XElement> _Bets, GameID _Game)
		{
			List<PlayerBetInfo> result = new List<PlayerBetInfo>();
			if (_Bets == null)
				return result.ToArray();
			foreach (XElement node in _Bets)
			{
				PlayerBetInfo bet = ParseBet(node, _Game);
				if (bet != null)
					result.Add(bet);
			}
			return result.ToArray();
		}

		/// <summary>One BET node, null when it names no cell.</summary>
		public static PlayerBetInfo ParseBet(XElement _Bet, GameID _Game)
		{
			if (_Bet == null)
				return null;
			if (_Game != GameID.ROULETTE)
				return new PlayerBetInfo() { PlayerID = _Bet.GetULongAttr("PLAYER_ID", 0UL) };
			ulong hash = _Bet.GetULongAttr("HASH", 0UL);
			if (hash == 0)
				return null;
			RouletteBetInfo bet = new RouletteBetInfo();
			bet.PlayerID = _Bet.GetULongAttr("PLAYER_ID", 0UL);
			bet.Cells = Cell.GetCellTypesByHash(hash);
			bet.Amount = _Bet.GetDoubleAttr("AMOUNT", 0.0);
			bet.Payout = _Bet.GetDoubleAttr("PAYOUT", 0.0);
			return bet;
		}
	}
}
