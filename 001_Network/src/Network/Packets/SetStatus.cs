using System;
using UnityEngine;

namespace Network.Packets
{
	public class SetStatus : Packet
	{
		/// <summary>
		/// Length limit for callers; the constructor does not enforce it.
		/// </summary>
		public static int MaxLength = 40;

		/// <summary>
		/// Escaped for the wire; the success callback receives the original text.
		/// </summary>
		public SetStatus(string _Status, Action<string> _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("SETSTATUS -s{0}", WWW.EscapeURL(_Status)), null, _Failed, _Cancel)
		{
			Success = delegate
			{
				if (_Success != null)
				{
					_Success(_Status);
				}
			};
		}
	}
}
