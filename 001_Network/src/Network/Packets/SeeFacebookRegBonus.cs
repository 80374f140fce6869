/*
 * Fetches a registration bonus amount into the public Bonus field, which the success closure then
 * passes on. Unlike its neighbours, the failure callback takes no message.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class SeeFacebookRegBonus : Packet
	{
		/// <summary>
		/// Stays 0 until an OK reply is parsed.
		/// </summary>
		public long Bonus;

		public SeeFacebookRegBonus(Action<long> _Success, Action _Failed) : base("SEEFACEBOOKREGBONUS", null, _Failed, null)
		{
			Success = delegate
			{
				if (_Success != null) _Success(Bonus);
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

							XElement pElement = _Packet.SelectSingleElement("/R/P/FB_REG_BONUS");
							// A missing VALUE attribute yields 0.
							Bonus = pElement.GetLongAttr("VALUE", 0);
						}
					}
					else
					{
						throw new System.Exception("Error in SEEFACEBOOKREGBONUS response format: Cant find 'CODE' attribute in R node");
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
