/*
 * Requests the current lottery and delivers it as a LotteryDesc, built by NetUtils.ParseLottery
 * from /R/P/LOTTERY. The cancel action reports "timeout" to _Failed. An ERROR reply copies its MSG
 * attribute into ErrorMSG. A missing CODE attribute or any parse exception is logged and becomes
 * the localized invalid-format message.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class SeeLotteryTicket : Packet
	{
		private LotteryDesc m_Lottery;

		public SeeLotteryTicket(Action<LotteryDesc> _Success, Action<string> _Failed) : base("SEELOTTERYTICKET", null, _Failed, () =>
		{
			if (_Failed != null) _Failed("timeout");
		})
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Lottery);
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
						else
						{
							if (codeAttribute.Value == "OK")
							{
								m_Lottery = NetUtils.ParseLottery(_Packet.SelectSingleElement("/R/P/LOTTERY"));
								// Set only after parsing, so a throw from ParseLottery leaves IsOK
								// false.
								IsOK = true;
							}
						}
					}
					else
					{
						throw new System.Exception("Error in SEELOTTERYTICKET response format: Cant find 'CODE' attribute in R node");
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
