/*
 * Registers an account with CREATEPROFILE. It URL-escapes the login, password and name and appends
 * AppConfig.LOGIN_PARAMS. Error text is localized by ERROR_ID.
 */
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Network.Packets
{
	public class CreateProfile : Packet
	{
		public CreateProfile(string _Login, string _Password, string _Name, Action _Success, Action<string> _Failed, Action _Cancel)
			: base("CREATEPROFILE -u{0} -p{1} -n{2} {3}".F(WWW.EscapeURL(_Login), WWW.EscapeURL(_Password), WWW.EscapeURL(_Name), AppConfig.LOGIN_PARAMS),
			_Success, _Failed, _Cancel, true)
		{}

		public override void ResponseParser (XContainer _Packet)
		{
			try {
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null) {
					var att = _R.Attribute("CODE");
					if(att != null) {
						if(att.Value == "ERROR") {
							var ErrorID = _R.GetStrAttr("ERROR_ID", string.Empty);
							var msg = _R.GetStrAttr("MSG", string.Empty);
							// The key is LOGIN_ERROR_ plus ERROR_ID, e.g. LOGIN_ERROR_3, and MSG
							// is also passed to Language.Get.
							ErrorMSG = Language.Get("LOGIN_ERROR_" + ErrorID, true, msg);
						}
						else {
							// Any CODE other than ERROR sets IsOK by whether it equals OK, without
							// touching ErrorMSG.
							IsOK = att.Value == "OK";
						}
					} else
						throw new Exception("Error in CREATEPROFILE response format: Cant find 'CODE' attribute in R node");
				}
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
