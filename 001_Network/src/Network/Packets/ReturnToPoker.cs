/*
 * Sends RETURN with the poker table id after -d and reports the outcome through the given
 * callbacks.
 */
using Network.Packets;
using System;

namespace Network.Packets
{
    public class ReturnToPoker : Packet
    {
        public ReturnToPoker(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("RETURN -d{0}", _TableID), _Success, _Failed, _Cancel, true)
        {
        }
    }
}
