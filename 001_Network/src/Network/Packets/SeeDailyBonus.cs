/*
 * Requests the daily bonus state and passes it to the caller as a MarathonInfo. The cancel action
 * given to the base reports "timeout" through _Failed. The success closure hands over whatever
 * ResponseParser last stored.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class SeeDailyBonus : Packet
	{
		private MarathonInfo m_DailyBonusInfo;

		public SeeDailyBonus(Action<MarathonInfo> _Success, Action<string> _Failed) : base("SEEDAILYBONUS", null, _Failed, () =>
		{
			if (_Failed != null) _Failed("timeout");
		})
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_DailyBonusInfo);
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
							IsOK = true;
						}
						// This runs for ERROR, OK and any other CODE value alike. Whenever CODE
						// exists and parsing does not throw, the field gets a MarathonInfo built
						// from /R/P/DAILY_BONUS.
						m_DailyBonusInfo = new MarathonInfo(_Packet.SelectSingleElement("/R/P/DAILY_BONUS"));
					}
					else
					{
						throw new System.Exception("Error in SEEDAILYBONUS response format: Cant find 'CODE' attribute in R node");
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
