/*
 * Requests ADDVIBERFRIENDS with a token and passes the friend list parsed from the reply to the
 * success callback.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets
{
	public class AddViberFriends : Packet
	{
		List<ViberSocialFriend> m_Friends;
		
		public AddViberFriends (string _Token, Action<List<ViberSocialFriend>> _Success, Action<string> _Failed)
		: base("ADDVIBERFRIENDS -t{0}".F(_Token), null, _Failed, null, true)
		{
			// The lambda reads m_Friends when it runs, so it sees the list that ResponseParser
			// stored.
			Success = () => { if(_Success!=null) _Success(m_Friends); };
		}
		
		public override void ResponseParser (XContainer _Packet)
		{
			try {
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null) {
					var att = _R.Attribute("CODE");
					if(att != null) {
						if(att.Value == "ERROR")
							ErrorMSG = _R.GetStrAttr("MSG");
						else if(att.Value == "OK") {
							// The list is parsed before IsOK is set, so if parsing throws, IsOK
							// stays false and a generic error is recorded.
							m_Friends = ViberSocialFriend.ParseFriends(_Packet.SelectSingleElement("R/P/VIBER_FRIENDS"));
							IsOK = true;
						}
					} else
						throw new Exception("Error in ADDVIBERFRIENDS response format: Cant find 'CODE' attribute in R node");
				}
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
