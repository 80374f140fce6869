/*
 * Registers a push token along with its remote type. The token is inserted into the command
 * without escaping.
 */
using System;

namespace Network.Packets
{
	public class SetPushToken : Packet
	{
		public SetPushToken(string _Token, int _RemoteType, Action _Success, Action<string> _Failed) : base(string.Format("SETPUSHTOKEN -t{0} -q{1}", _Token, _RemoteType), _Success, _Failed, null)
		{

		}
	}
}
