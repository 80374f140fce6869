/*
 * Sends TRANSFER with the target player id and the amount, and parses no reply data.
 */
using System;

namespace Network.Packets
{
	public class Transfer : Packet
	{
		public Transfer(ulong _PlayerID, long _Amount, Action _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("TRANSFER -u{0} -m{1}", _PlayerID, _Amount), _Success, _Failed, _Cancel)
		{

		}
	}
}
