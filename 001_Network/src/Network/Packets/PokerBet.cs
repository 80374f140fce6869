/*
 * Sends BET with the desk id after -d and the amount after -m.
 */
namespace Network.Packets
{
    public class PokerBet : Packet
    {
        public PokerBet(ulong _DeskId, ulong _Amount)
            : base(string.Format("BET -d{0} -m{1}", _DeskId, _Amount), true)
        {
        }
    }
}
