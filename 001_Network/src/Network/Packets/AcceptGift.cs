/*
 * Sends ACCEPT_GIFT with -a1 or -a0, with no request ID and no resend.
 */
namespace Network.Packets
{
	public class AcceptGift : Packet
	{
		public AcceptGift (ulong _OfferID, bool _Accept)
		: base("ACCEPT_GIFT -o{0} -a{1}".F(_OfferID, _Accept?1:0), false, false)
		{
		}
	}
}
