/*
 * Sends ANTE for the desk whose id follows -d.
 */
namespace Network.Packets
{
    public class PokerAnte : Packet
    {
        public PokerAnte(ulong _DeskId)
            : base(string.Format("ANTE -d{0}", _DeskId), true)
        {
        }
    }
}
