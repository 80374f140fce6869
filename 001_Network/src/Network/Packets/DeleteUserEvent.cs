/*
 * Deletes a user event with DELETEUSEREVENT -n; the failure callback gets the error text.
 */
using System;

namespace Network.Packets
{
	public class DeleteUserEvent : Packet
	{
		public DeleteUserEvent(ulong _ID, Action _Success, Action<string> _Failed)
		: base("DELETEUSEREVENT -n{0}".F(_ID), _Success, _Failed, null, true)
		{}
	}
}
