/*
 * Sends BLACKJACK_CREATEBET for a desk, place, amount and deal, with resend and no callbacks.
 */
namespace Network.Packets
{
	public class BlackjackCreateBet : Packet
	{
		
		public BlackjackCreateBet(ulong _DeskID, ulong _Amount, long _Place, long _DealID)
		: base("BLACKJACK_CREATEBET -d{0} -p{1} -m{2} -D{3}".F(_DeskID, _Place, _Amount, _DealID), true)
		{}
		
	}
}
