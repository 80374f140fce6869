/*
 * Reserves a seat at a desk. When a place is given, -p comes before -d, so place 2 at desk 7 gives
 * RESERVE -p2 -d7.
 */
namespace Network.Packets
{
    public class Reserve : Packet
    {
        public Reserve(ulong _DeskID, int? _Place = null) :
            base(_Place != null ? string.Format("RESERVE -p{0} -d{1}", _Place, _DeskID) : string.Format("RESERVE -d{0}", _DeskID), true)
        {
        }
    }
}
