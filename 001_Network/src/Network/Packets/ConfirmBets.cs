/*
 * Confirms roulette bets with ROULETTE_CONFIRMBETS, building the -b list from bet cells and
 * amounts.
 */
using System;

namespace Network.Packets
{
	public class ConfirmBetsUtils {
		public static string GetBetsParam(RouletteBetInfo[] _Bets) {
			// Null or empty bets drop the -b flag, so the command ends after -s.
			if(_Bets == null || _Bets.Length == 0)
				return string.Empty;
			return " -b" + CreateBetsRequest(_Bets);
		}
		
		public static String CreateBetsRequest (RouletteBetInfo[] _Bets) {
			string[] parts = new string[_Bets.Length];
			for(int i=0; i<_Bets.Length; ++i) {
				// Each part pairs the hash of a bet's cells with its amount, e.g. hash=10.
				parts[i] = "{0}={1}".F(Cell.GetHashForCellTypes(_Bets[i].Cells), _Bets[i].Amount);
			}
			return String.Join(",", parts);
		}
	}
	
	public class ConfirmBets : Packet {
		public ConfirmBets(ulong _TableID, ulong _ID, RouletteBetInfo[] _Bets, bool _Resend, Action _Failed)
			: base("ROULETTE_CONFIRMBETS -d{0} -s{1}{2}".F(_TableID, _ID, ConfirmBetsUtils.GetBetsParam(_Bets)), null, _Failed, _Failed, false)
		{}
	}
}
