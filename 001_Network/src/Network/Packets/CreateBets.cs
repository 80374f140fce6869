/*
 * Places roulette bets with ROULETTE_CREATEBETS as comma-joined hash=amount pairs. It is resent,
 * with no callbacks.
 */
using System;

namespace Network.Packets
{
	public class CreateBets : Packet
	{
		public CreateBets (ulong _TableID, ulong _ID, params BetInfo[] _Bets)
			: base("ROULETTE_CREATEBETS -d{0} -s{1} -b{2}".F(_TableID, _ID, GenerateBetsList(_Bets)), true)
		{
		}

		private static String GenerateBetsList (BetInfo[] _Bets) {
			string[] parts = new string[_Bets.Length];
			for(int i=0; i<_Bets.Length; ++i) {
				// Amounts keep at most two decimals, so 2.5 gives hash=2.5 and 10 gives hash=10.
				parts[i] = "{0}={1:0.##}".F(_Bets[i].Cell.Hash, _Bets[i].Amount);
			}
			return String.Join(",", parts);
		}
	}
}
