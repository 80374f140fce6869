/*
 * Sets the nickname, sent URL-escaped. On success the caller gets the original unescaped nick
 * back.
 */
using System;

namespace Network.Packets
{
	public class SetNick : Packet
	{
		public SetNick(string _Nick, Action<string> _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("SETNICK -n{0}", UnityEngine.WWW.EscapeURL(_Nick)), null, _Failed, _Cancel)
		{
			Success = delegate
			{
				if (_Success != null)
				{
					_Success(_Nick);
				}
			};
		}
	}
}
