/*
 * Changes one push notification setting and returns the resulting push settings. The type's
 * integer and 1 or 0 for the value are passed with the command template.
 * NetUtils.ParsePushSettings fills m_PushSettings from /R/P/SETTINGS/PUSHES, and the success
 * lambda hands it over.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class UpdateSettings : Packet
	{
		private PushSettings m_PushSettings;

		public UpdateSettings(PushType _Type, bool _Value, Action<PushSettings> _Success)
			: base("UPDATESETTINGS -t{0} -v{1}".F((int)_Type, _Value ? 1 : 0), true, true)
		{
			Success = () => { if (_Success != null) _Success(m_PushSettings); };
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				XElement rElement = _Packet.SelectSingleElement("/R/R");
				if (rElement != null)
				{
					XAttribute codeAttribute = rElement.Attribute("CODE");
					if (codeAttribute != null)
					{
						if (codeAttribute.Value == "ERROR")
						{
							ErrorMSG = rElement.GetStrAttr("MSG");
						}
						else if (codeAttribute.Value == "OK")
						{
							m_PushSettings = NetUtils.ParsePushSettings(_Packet.SelectSingleElement("/R/P/SETTINGS/PUSHES"));
							// Set after parsing, so a throw from ParsePushSettings leaves IsOK
							// false and ErrorMSG holding the invalid-format text.
							IsOK = true;
						}
					}
					else
					{
						throw new System.Exception("Error in UPDATESETTINGS response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _E)
			{
				Print.LogException(_E);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
