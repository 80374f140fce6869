/*
 * Claims or rejects the daily bonus with CLAIMDAILYBONUS as a resent request. Both callbacks
 * receive the bonus info parsed from the reply.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ClaimDailyBonus : Packet
	{
		MarathonInfo m_DailyBonusInfo;

		public ClaimDailyBonus(bool _Reject, Action<MarathonInfo> _Success, Action<MarathonInfo, string> _Failed)
		: base("CLAIMDAILYBONUS -r{0}".F(Convert.ToInt32(_Reject)), true, true)
		{
			Success = () => { if(_Success!=null) _Success(m_DailyBonusInfo); };
			// Unlike the base wrapper, the failure callback also gets the parsed bonus info along
			// with ErrorMSG.
			Failed = () => { if(_Failed!=null) _Failed(m_DailyBonusInfo, ErrorMSG); };
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null)
				{
					var att = _R.Attribute("CODE");
					if(att != null)
					{
						if(att.Value=="ERROR")
							ErrorMSG = _R.GetStrAttr("MSG");
						else if(att.Value == "OK")
							IsOK = true;
						// The bonus info is parsed whatever the CODE value is, so it is available
						// on failure as well as on success.
						m_DailyBonusInfo = new MarathonInfo(_Packet.SelectSingleElement("/R/P/DAILY_BONUS"));
					}
					else
					{
						throw new Exception("Error in CLAIMDAILYBONUS response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch(Exception ex)
			{
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
