/*
 * Claims an achievement reward with CLAIMACHIEVEMENTREWARD -a. A CODE of OK marks success, and
 * ERROR takes MSG as the error text. Any other CODE leaves IsOK unchanged.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ClaimAchievementReward : Packet
	{
		public ClaimAchievementReward (ulong _ID, Action _Success, Action<string> _Failed)
		: base("CLAIMACHIEVEMENTREWARD -a{0}".F(_ID), _Success, _Failed, null, true)
		{
		}
		
		public override void ResponseParser (XContainer _Packet) {
			try {
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null) {
					var att = _R.Attribute("CODE");
					if(att != null) {
						if(att.Value == "ERROR")
							ErrorMSG = _R.GetStrAttr("MSG");
						else if(att.Value == "OK")
							IsOK = true;
					} else
						throw new Exception("Error in CLAIMACHIEVEMENTREWARD response format: Cant find 'CODE' attribute in R node");
				}
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
