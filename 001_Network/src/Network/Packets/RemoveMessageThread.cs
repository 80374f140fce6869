/*
 * Sends REMOVEMESSAGETHREAD with the thread id after -t.
 */
namespace Network.Packets
{
    public class RemoveMessageThread : Packet
    {
        public RemoveMessageThread(ulong _ID) :
            base(string.Format("REMOVEMESSAGETHREAD -t{0}", _ID), true)
        {
        }
    }
}
