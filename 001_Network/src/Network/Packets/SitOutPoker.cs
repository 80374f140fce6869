/*
 * Sits the player out at a poker table and reports a time value from the reply to the caller. The
 * value lands in m_Timeout, which the success closure reads when it runs. ERROR replies copy MSG
 * into ErrorMSG, and format problems log and set the invalid-format text.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class SitOutPoker : Packet
	{
		private int m_Timeout;

		public SitOutPoker(ulong _TableID, Action<int> _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("SITOUT -d{0}", _TableID), null, _Failed, _Cancel)
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Timeout);
			};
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
							// The element is looked up from rElement rather than _Packet. When
							// TIME is absent the value defaults to 60.
							m_Timeout = rElement.SelectSingleElement("/SITOUT").GetIntAttr("TIME", 60);
							IsOK = true;
						}
					}
					else
					{
						throw new System.Exception("Error in SITOUT response format: Cant find 'CODE' attribute in R node");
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
