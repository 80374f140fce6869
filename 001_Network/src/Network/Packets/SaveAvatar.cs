/*
 * Sends the fixed SAVEAVATAR command; string.Format with no arguments returns it unchanged.
 */
using Network.Packets;
using System;

namespace Network.Packets
{
    public class SaveAvatar : Packet
    {
        public SaveAvatar(Action _Success, Action<string> _Failed, Action _Cancel)
            : base(string.Format("SAVEAVATAR"), _Success, _Failed, _Cancel, true)
        {
        }
    }
}
