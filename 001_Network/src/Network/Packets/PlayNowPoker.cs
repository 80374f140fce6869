/*
 * Sends PLAYNOW, adding " -n" only when _novice is true; otherwise the command is just PLAYNOW.
 */
using Network.Packets;
using System;

namespace Network.Packets
{
    public class PlayNowPoker : Packet
    {
        public PlayNowPoker(bool _novice, Action _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("PLAYNOW{0}", _novice ? " -n" : string.Empty), _Success, _Failed, _Cancel, true)
        {
        }
    }
}
