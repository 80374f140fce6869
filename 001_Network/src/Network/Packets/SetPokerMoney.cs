using System;
using System.Globalization;

namespace Network.Packets
{
	public class SetPokerMoney : Packet
	{
		/// <summary>
		/// The amount is formatted with the invariant culture. Auto-rebuy is sent as 1 or 0.
		/// </summary>
		public SetPokerMoney(ulong _TableID, double _Amount, bool _AutoRebuyEnabled, Action _Success, Action<string> _Failed, Action _Cancel) : base(string.Format(CultureInfo.InvariantCulture, "SETMONEY -d{0} -m{1} -r{2}", _TableID, _Amount, _AutoRebuyEnabled ? 1 : 0), _Success, _Failed, _Cancel)
		{

		}
	}
}
