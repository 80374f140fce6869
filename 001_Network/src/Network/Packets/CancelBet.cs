/*
 * Cancels roulette bets with ROULETTE_CANCELBETS, where -a1 means all bets. It is resent, with no
 * callbacks and no request ID.
 */
using System;

namespace Network.Packets
{
	public class CancelBet : Packet
	{
		public CancelBet (ulong _TableID, ulong _ID, bool _All, params BetInfo[] _Bets)
			: base("ROULETTE_CANCELBETS -d{0} -s{1} -b{2} -a{3}".F(_TableID, _ID, GenerateBetsList(_Bets), _All ? "1" : "0"), true)
		{
		}

		private static String GenerateBetsList (BetInfo[] _Bets) {
			string[] parts = new string[_Bets.Length];
			for(int i=0; i<_Bets.Length; ++i) {
				// Amounts are sent negated with at most two decimals; for example, an amount of 10
				// goes out as hash=-10.
				parts[i] = "{0}={1:0.##}".F(_Bets[i].Cell.Hash, -_Bets[i].Amount);
			}
			return String.Join(",", parts);
		}
	}
}
