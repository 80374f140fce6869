/*
 * Pays an amount into a roulette table, with auto-rebuy sent as 1 or 0. For example, table 4,
 * amount 500 with auto-rebuy on gives ROULETTE_PAYINTABLE -d4 -m500 -r1.
 */
namespace Network.Packets
{
    public class RoulettePayInTable : Packet
    {
        public RoulettePayInTable(ulong _TableID, long _Amount, bool _AutoRebuyEnabled) :
            base(string.Format("ROULETTE_PAYINTABLE -d{0} -m{1} -r{2}", _TableID, _Amount, _AutoRebuyEnabled ? 1 : 0), true)
        {
        }
    }
}
