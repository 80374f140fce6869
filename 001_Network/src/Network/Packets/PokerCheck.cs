/*
 * Sends CHECK for the desk whose id follows -d.
 */
namespace Network.Packets
{
    public class PokerCheck : Packet
    {
        public PokerCheck(ulong _DeskId)
            : base(string.Format("CHECK -d{0}", _DeskId), true)
        {
        }
    }
}
