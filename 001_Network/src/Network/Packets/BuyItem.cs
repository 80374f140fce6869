/*
 * Buys an item with BUYITEM -tVR, as a request that is not resent.
 */
namespace Network.Packets
{
	public class BuyItem : Packet
	{
		public BuyItem (string _ItemID, System.Action _Success, System.Action<string> _Failed, System.Action _Cancel)
			: base("BUYITEM -tVR -i{0}".F(_ItemID), _Success, _Failed, _Cancel, false)
		{
		}		
	}
}
