/*
 * Sends STANDUP for a poker table and passes only a success callback.
 */
using System;

namespace Network.Packets
{
	public class StandupPoker : Packet
	{
		public StandupPoker(ulong _TableID, Action _Success) : base(string.Format("STANDUP -d{0}", _TableID), _Success)
		{

		}
	}
}
