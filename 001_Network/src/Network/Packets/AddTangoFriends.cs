/*
 * Sends comma-joined IDs with ADDTANGOFRIENDS; it has no callbacks and no request ID.
 */
namespace Network.Packets
{
	public class AddTangoFriends : Packet
	{
		public AddTangoFriends (string[] _IDList)
		: base("ADDTANGOFRIENDS -f{0}".F(string.Join(",", _IDList)), true)
		{
		}
	}
}
