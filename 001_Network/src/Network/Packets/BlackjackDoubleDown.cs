/*
 * Sends BLACKJACK_DOUBLEDOWN for a desk, place, hand and deal, with resend and no callbacks.
 */
namespace Network.Packets
{
	public class BlackjackDoubleDown : Packet
	{
		public BlackjackDoubleDown(ulong _DeskID, int _Hand, long _Place, long _DealID)
		: base("BLACKJACK_DOUBLEDOWN -d{0} -p{1} -h{2} -D{3}".F(_DeskID, _Place, _Hand, _DealID), true)
		{}
	}
}
