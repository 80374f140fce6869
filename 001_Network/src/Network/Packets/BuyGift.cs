/*
 * Buys a gift for a list of players with a GIFT command that is never resent. The Gift built from
 * /R/P/GIFT is passed to the success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class BuyGift : Packet
	{
		Gift m_Gift;
		
		public BuyGift(string _GiftID, PlayerInfo[] _Players, Action<Gift> _Success, Action<string> _Failed, Action _Cancel)
			: base("GIFT -g{0} -u{1}".F(_GiftID, Utility.GenerateUsersList(_Players)), null, _Failed, _Cancel, false)
		{
			// The lambda reads m_Gift when it is invoked, after ResponseParser has filled it in.
			Success = () => { if(_Success!=null) _Success(m_Gift); };
		}

		public override void ResponseParser (XContainer _Packet) {
			try {
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null) {
					var att = _R.Attribute("CODE");
					if(att != null) {
						if(att.Value == "ERROR")
							ErrorMSG = _R.GetStrAttr("MSG");
						else if(att.Value == "OK") {
							IsOK = true;
							// IsOK is set before the Gift is built, so if construction throws, the
							// packet still counts as OK with m_Gift unset and ErrorMSG holding the
							// generic message.
							m_Gift = new Gift( _Packet.SelectSingleElement("/R/P/GIFT") );
						}
					} else
						throw new Exception("Error in GIFT response format: Cant find 'CODE' attribute in R node");
				}
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
