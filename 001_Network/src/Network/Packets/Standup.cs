/*
 * Leaves a roulette table by sending ROULETTE_STANDUP with its id. No response parser is
 * overridden.
 */
using System;

namespace Network.Packets
{
	public class Standup : Packet
	{
		public Standup(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("ROULETTE_STANDUP -d{0}", _TableID), _Success, _Failed, _Cancel)
		{

		}
	}
}
