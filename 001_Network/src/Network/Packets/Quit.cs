/*
 * Sends QUIT, or QUIT -r1 when _Reconnect is true. The default is plain QUIT.
 */
using UnityEngine;

namespace Network.Packets
{
    public class Quit : Packet
    {
        public Quit(bool _Reconnect = false) :
            base(_Reconnect ? "QUIT -r1" : "QUIT", true)
        {
        }
    }
}
