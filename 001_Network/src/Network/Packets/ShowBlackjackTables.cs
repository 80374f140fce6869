/*
 * Lists the blackjack tables of one category, whose id is sent after -c. Every /R/P/DESKS/DESK
 * element is parsed through TableInfo.ParseAll into m_Tables, which the success closure reads when
 * it runs.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ShowBlackjackTables : Packet
	{
		private TableInfo[] m_Tables;

		public ShowBlackjackTables(int _CatrgoryID, Action<TableInfo[]> _Success, Action<string> _Failed) : base(string.Format("BLACKJACK_SHOWTABLES -c{0}", _CatrgoryID), null, _Failed, null)
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Tables);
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
							// An ERROR reply stores the server's MSG text. Replies with any other
							// CODE but OK leave IsOK false and ErrorMSG unset.
							ErrorMSG = rElement.GetStrAttr("MSG");
						}
						else if (codeAttribute.Value == "OK")
						{
							m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/DESKS/DESK"));
							IsOK = true;
						}
					}
					else
					{
						throw new System.Exception("Error in BJ_SHOWTABLES response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _E)
			{
				// Covers both a missing CODE attribute and exceptions thrown by ParseAll.
				Print.LogException(_E);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
