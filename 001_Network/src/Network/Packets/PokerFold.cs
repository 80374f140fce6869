/*
 * Sends FOLD for the desk whose id follows -d.
 */
namespace Network.Packets
{
    public class PokerFold : Packet
    {
        public PokerFold(ulong _DeskId)
            : base(string.Format("FOLD -d{0}", _DeskId), true)
        {
        }
    }
}
