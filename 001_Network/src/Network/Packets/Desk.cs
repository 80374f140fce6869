/*
 * Fetches a desk's details with DESK -d and passes the parsed TableInfo to the success callback.
 * The caller chooses whether the packet is resent.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class Desk : Packet
	{
		TableInfo m_Table;


		public Desk(ulong _DeskID, bool _Resend, Action<TableInfo> _Success, Action<string> _Failed)
			: base("DESK -d{0}".F(_DeskID), null, _Failed, null, _Resend)
		{
			// The lambda reads m_Table when it is invoked, so it sees the result of
			// ResponseParser.
			Success = () => { if (_Success != null) _Success(m_Table); };
		}
		
		public override void ResponseParser (XContainer _Packet)
		{
			try {
				var _R = _Packet.SelectSingleElement("/R/R");
				if(_R != null) {
					var att = _R.Attribute("CODE");
					if(att != null) {
						if(att.Value == "ERROR")
							ErrorMSG = _R.GetStrAttr("MSG");
						else if(att.Value == "OK") {
							m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), false);
							// Success depends on TableInfo.Parse returning a table; a null result
							// leaves IsOK false with no error text set.
							IsOK = m_Table!=null;
						}
					} else
						throw new Exception("Error in DESK response format: Cant find 'CODE' attribute in R node");
				}
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
