/*
 * Sends SBLIND for the desk whose id follows -d.
 */
namespace Network.Packets
{
    public class PokerSmallBlind : Packet
    {
        public PokerSmallBlind(ulong _DeskId)
            : base(string.Format("SBLIND -d{0}", _DeskId), true)
        {
        }
    }
}
