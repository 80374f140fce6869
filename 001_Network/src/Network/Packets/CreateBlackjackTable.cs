/*
 * Creates a blackjack table with BLACKJACK_CREATETABLE, sending the category and -P1 or -P0 for
 * private. The BlackjackTableInfo parsed from /R/P/DESK goes to the success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class CreateBlackjackTable : Packet
	{
		BlackjackTableInfo m_Table;

		public CreateBlackjackTable(int _CategoryID, bool _Private, Action<BlackjackTableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base("BLACKJACK_CREATETABLE -c{0} -P{1}".F(_CategoryID, _Private ? 1 : 0), null, _Failed, _Cancel, true)
		{
			Success = () => { if (_Success != null) _Success(m_Table); };
		}
		
		public override void ResponseParser (XContainer _Packet) {
			try {
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null) {
					var att = _R.Attribute("CODE");
					if(att != null) {
						if(att.Value == "ERROR")
							ErrorMSG = _R.GetStrAttr("MSG");
						else if(att.Value == "OK") {
							// The as cast yields null when the parsed table is not a blackjack
							// table, and the next check turns that into an exception.
							m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false) as BlackjackTableInfo;

							if(m_Table==null)
								throw new Exception("Error in ROULETTE_CREATETABLE: can't parse table, null value is returned");
							IsOK = true;
						}
					}
				} else
					throw new Exception("Error in BLACKJACK_CREATETABLE response format: Cant find 'CODE' attribute in R node");
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
