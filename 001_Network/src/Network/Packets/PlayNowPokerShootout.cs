/*
 * Starts a shootout tournament by desk type after -t; for example, type 3 gives TN_PLAYNOW -t3.
 */
using Network.Packets;
using System;

namespace Network.Packets
{
    public class PlayNowPokerShootout : PlayNowPokerTournamentBase
    {
        public PlayNowPokerShootout(long _DeskType, Action _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("TN_PLAYNOW -t{0}", _DeskType), _Success, _Failed, _Cancel)
        {
        }
    }
}
