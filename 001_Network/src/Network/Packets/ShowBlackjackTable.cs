/*
 * Fetches one blackjack table by id and hands it over as a TableInfo parsed from /R/P/DESK. The
 * success closure reads m_Table when called, so it carries data only after an OK reply has been
 * parsed. An ERROR reply copies MSG into ErrorMSG. A missing CODE or a parse exception is logged
 * and sets the localized invalid-format message.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ShowBlackjackTable : Packet
	{
		private TableInfo m_Table;

		public ShowBlackjackTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed) : base(string.Format("BLACKJACK_SHOWTABLE -d{0}", _TableID), null, _Failed, null)
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Table);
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
								m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"));
								// Set after parsing, so a throw from TableInfo.Parse leaves IsOK
								// false.
								IsOK = true;
							}
						}
					}
					else
					{
						throw new System.Exception("Error in BJ_SHOWTABLE response format: Cant find 'CODE' attribute in R node");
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
