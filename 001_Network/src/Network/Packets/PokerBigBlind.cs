/*
 * Sends BBLIND for the desk whose id follows -d.
 */
namespace Network.Packets
{
    public class PokerBigBlind : Packet
    {
        public PokerBigBlind(ulong _DeskId)
            : base(string.Format("BBLIND -d{0}", _DeskId), true)
        {
        }
    }
}
