/*
 * Sends CALL for the desk whose id follows -d.
 */
namespace Network.Packets
{
    public class PokerCall : Packet
    {
        public PokerCall(ulong _DeskId)
            : base(string.Format("CALL -d{0}", _DeskId), true)
        {
        }
    }
}
