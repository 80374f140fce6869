/*
 * Uses the same TN_PLAYNOW command as the shootout, but selects by buy-in with -b instead of by
 * desk type.
 */
using Network.Packets;
using System;

namespace Network.Packets
{
    public class PlayNowPokerSitnGo : PlayNowPokerTournamentBase
    {
        public PlayNowPokerSitnGo(long _BuyIn, Action _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("TN_PLAYNOW -b{0}", _BuyIn), _Success, _Failed, _Cancel)
        {
        }
    }
}
