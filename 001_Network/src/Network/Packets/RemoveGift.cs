/*
 * Sends REMOVEGIFT in one of two forms. The first removes by item id with -a. The second uses a
 * type id with -g plus -s1 when _IsSell is true or -s0 when it is false. Both pass false as the
 * last base argument.
 */
using Network.Packets;
using System;

namespace Network.Packets
{
    public class RemoveGift : Packet
    {
        public RemoveGift(string _ItemID, Action _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("REMOVEGIFT -a{0}", _ItemID), _Success, _Failed, _Cancel, false)
        {
        }

        public RemoveGift(string _TypeID, bool _IsSell, Action _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("REMOVEGIFT -g{0} -s{1}", _TypeID, _IsSell ? "1" : "0"), _Success, _Failed, _Cancel, false)
        {
        }
    }
}
