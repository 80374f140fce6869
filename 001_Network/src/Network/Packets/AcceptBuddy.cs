using System;

#if UNITY_EDITOR || UNITY_STANDALONE
using UnityEngine;
#endif

namespace Network.Packets
{
	/// <summary>
	/// Inform server that former buyyy (added by another player), can BE ACCEPTED now
	/// </summary>
	public class AcceptBuddy : Packet
	{
		public AcceptBuddy (ulong _ID, Action _Success, Action<String> _Failed)
		: base("ACCEPTBUDDY -n{0}".F(_ID), _Success, (Action)null, null, true)
		{
			Failed = () => { if(_Failed!=null) _Failed(ErrorMSG); };
		}
	}
}
