/*
 * Asks the server to add a buddy with ADDBUDDY -u, as a request whose failure callback receives
 * ErrorMSG. The parser picks the error text by ERROR_ID and judges success by a CODE VALUE.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class AddBuddy : Packet
	{
		public AddBuddy(ulong _ID, Action _Success, Action<string> _Failed, Action _Cancel)
		: base("ADDBUDDY -u{0}".F(_ID), _Success, _Failed, _Cancel, true)
		{}

		/// <summary>
		/// Maps codes 1 to 3 to localized texts; any other code gives an empty string.
		/// </summary>
		private static String ResponseCodeToString(int _Code)
		{
			switch (_Code)
			{
				case 1: return Language.Get("PACKET_CODE_ADD_BUDDY_1");
				case 2: return Language.Get("PACKET_CODE_ADD_BUDDY_2");
				case 3: return Language.Get("PACKET_CODE_ADD_BUDDY_3");
				default: return String.Empty;
			}
		}
		
		public override void ResponseParser (XContainer _Packet) {
			try {
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null) {
					var att = _R.Attribute("CODE");
					if(att != null) {
						if(att.Value == "ERROR") {
							var ErrorID = _R.GetStrAttr("ERROR_ID", String.Empty);

							// Without an ERROR_ID a generic message is used; an ERROR_ID of 5
							// would look up ADDBUDDY_ERROR_5.
							ErrorMSG = String.IsNullOrEmpty(ErrorID) ? Language.Get("ERROR_PACKET_CANT_ADD_BUDDY") : Language.Get("ADDBUDDY_ERROR_" + ErrorID);
						}
						else if(att.Value == "OK") {
							var _P = _Packet.SelectSingleElement("/R/P/CODE");
							int value = _P.GetIntAttr("VALUE", 0);
							// An OK reply still fails unless /R/P/CODE has VALUE 1; a missing
							// VALUE reads as 0.
							IsOK = value == 1;
						}
					} else
						throw new Exception("Error in ADDBUDDY response format: Cant find 'CODE' attribute in R node");
				}
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_PACKET_CANT_ADD_BUDDY");
			}
		}
	}
}
