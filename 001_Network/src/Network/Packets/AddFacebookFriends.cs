/*
 * Sends the token in an ADDFACEBOOKFRIENDS request; the failure callback gets the error text.
 */
using System;

namespace Network.Packets
{
	public class AddFacebookFriends : Packet
	{
		public AddFacebookFriends (string _Token, Action _Success, Action<string> _Failed)
		: base("ADDFACEBOOKFRIENDS -t{0}".F(_Token), _Success, _Failed, null, true)
		{
		}
	}
}
