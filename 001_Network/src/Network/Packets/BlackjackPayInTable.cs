/*
 * Pays into a blackjack table with BLACKJACK_PAYINTABLE, using -r1 or -r0 for auto rebuy. It is a
 * request when either callback is given.
 */
using UnityEngine;
using System;

namespace Network.Packets
{
	public class BlackjackPayInTable : Packet
	{
		
		public BlackjackPayInTable (ulong _TableID, long _Amount, bool _AutoRebuyEnabled, Action _Success, Action _Fail)
		: base("BLACKJACK_PAYINTABLE -d{0} -m{1} -r{2}".F(_TableID, _Amount, _AutoRebuyEnabled?1:0), _Success, _Fail, null, true)
		{
		}
	}
}
