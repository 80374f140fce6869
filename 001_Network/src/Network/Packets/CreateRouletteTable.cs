/*
 * Creates a roulette table with ROULETTE_CREATETABLE, sending the type as its integer value, the
 * category, and -P1 or -P0. The RouletteTableInfo parsed from /R/P/TABLE goes to the success
 * callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class CreateRouletteTable : Packet
	{
		RouletteTableInfo m_Table;


		public CreateRouletteTable(RouletteType _Type, int _CategoryID, bool _Private, Action<RouletteTableInfo> _Success, Action<string> _Failed, Action _Cancel)
			: base("ROULETTE_CREATETABLE -t{0} -c{1} -P{2}".F((int)_Type, _CategoryID, _Private ? 1 : 0), null, _Failed, _Cancel, true)
		{
			// The lambda reads m_Table when it runs, after ResponseParser has set it.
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
							// The as cast gives null for a table that is not a roulette table, and
							// the next check turns that into an exception.
							m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/TABLE"), false) as RouletteTableInfo;

							if(m_Table==null)
								throw new Exception("Error in ROULETTE_CREATETABLE: can't parse table, null value is returned");
							IsOK = true;
						}
					}
				} else
					throw new Exception("Error in ROULETTE_CREATETABLE response format: Cant find 'CODE' attribute in R node");
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
