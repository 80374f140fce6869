/*
 * Sends RAISE with the desk id after -d and the amount after -m.
 */
namespace Network.Packets
{
    public class PokerRaise : Packet
    {
        public PokerRaise(ulong _DeskId, ulong _Amount)
            : base(string.Format("RAISE -d{0} -m{1}", _DeskId, _Amount), true)
        {
        }
    }
}
