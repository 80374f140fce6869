/*
 * Sends NEED_TIMEOUT for one desk, with the desk id after -d.
 */
namespace Network.Packets
{
    public class NeedTimeout : Packet
    {
        public NeedTimeout(ulong _DeskId)
            : base(string.Format("NEED_TIMEOUT -d{0}", _DeskId), true)
        {
        }
    }
}
