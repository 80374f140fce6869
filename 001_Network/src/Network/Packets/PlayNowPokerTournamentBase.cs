/*
 * Shared base for the tournament play-now commands. It forwards the command and callbacks, with
 * true as the last base argument.
 */
using Network.Packets;
using System;

namespace Network.Packets
{
    public class PlayNowPokerTournamentBase : Packet
    {
        public PlayNowPokerTournamentBase(string _Command, Action _Success, Action<string> _Failed, Action _Cancel) :
            base(_Command, _Success, _Failed, _Cancel, true)
        {
        }
    }
}
