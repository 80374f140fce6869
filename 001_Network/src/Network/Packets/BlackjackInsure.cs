/*
 * Sends BLACKJACK_INSURE with -i1 when insuring and -i0 otherwise, with resend and no callbacks.
 */
namespace Network.Packets
{
	public class BlackjackInsure : Packet
	{
		
		public BlackjackInsure(ulong _DeskID, long _Place, long _DealID, bool _Insurance)
		: base("BLACKJACK_INSURE -d{0} -p{1} -D{2} -i{3}".F(_DeskID, _Place, _DealID, _Insurance?1:0), true)
		{}
	}
}
