/*
 * Posts URL-escaped chat text to a table with CHATADD; the failure callback gets the error text.
 */
using UnityEngine;
using System;

namespace Network.Packets
{
	public class ChatAdd : Packet
	{
		public ChatAdd (ulong _TableID, String _Text, Action _Success, Action<String> _Failed)
			: base("CHATADD -d{0} -m{1}".F(_TableID, WWW.EscapeURL(_Text)), _Success, _Failed, null, true)
		{}
	}
}
