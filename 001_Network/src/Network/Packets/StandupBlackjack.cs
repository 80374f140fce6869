/*
 * Leaves a blackjack table by sending BLACKJACK_STANDUP with its id, and passes all three
 * callbacks to the base.
 */
using System;

namespace Network.Packets
{
	public class StandupBlackjack : Packet
	{
		public StandupBlackjack(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("BLACKJACK_STANDUP -d{0}", _TableID), _Success, _Failed, _Cancel)
		{

		}
	}
}
