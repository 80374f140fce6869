/*
 * Removes a buddy by player id after -p and reports the outcome through the given callbacks.
 */
using System;

namespace Network.Packets
{
    public class RemoveBuddy : Packet
    {
        public RemoveBuddy(ulong _ID, Action _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("REMOVEBUDDY -p{0}", _ID), _Success, _Failed, _Cancel, true)
        {
        }
    }
}
