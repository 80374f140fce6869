/*
 * Sends BLACKJACK_SURRENDER for a desk, place, hand and deal, with resend and no callbacks.
 */
namespace Network.Packets
{
	public class BlackjackSurrender : Packet
	{	
		public BlackjackSurrender(ulong _DeskId, ulong _Hand, long _Place, long _DealID)
		: base("BLACKJACK_SURRENDER -d{0} -p{1} -h{2} -D{3}".F(_DeskId, _Place, _Hand, _DealID), true)
		{}
		
	}
}
