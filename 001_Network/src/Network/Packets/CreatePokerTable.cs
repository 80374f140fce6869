/*
 * Creates a private poker desk with CREATEPRIVATEDESK and passes the new desk ID to the success
 * callback. GetCommand assembles the flags from the chosen selection mode, pro flag, difficulty,
 * seat count and speed.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class CreatePokerTable : Packet
	{
		/// <summary>
		/// Filled from the DESK node's ID by ResponseParser and read by the Success wrapper when it
		/// runs.
		/// </summary>
		ulong m_DeskId;

		public CreatePokerTable (
			PokerDeskSelectionType 	_DeskSelectionType,
			PokerTableDifficulty 	_Difficulty,
			double 					_MinBet,
			int 					_Places,
			PokerSpeedType 			_Speed,
			bool 					_Pro,
			Action<ulong> 					_Success,
			Action<string> 					_Failed,
			Action 					_Cancel
			)
			: base(GetCommand (
					_DeskSelectionType, _Difficulty, _MinBet, _Places, _Speed, _Pro
				), null, _Failed, _Cancel, true)
		{
			Success = () => { if(_Success!=null) _Success(m_DeskId); };
		}

		private static String GetCommand (
			PokerDeskSelectionType 	_DeskSelectionType,
			PokerTableDifficulty 	_Difficulty,
			double 					_MinBet,
			int 					_Places,
			PokerSpeedType 			_Speed,
			bool 					_Pro
			)
		{
			// Each flag carries its own trailing space. For example, Inserts with bet 10, not pro,
			// 6 places and NORMAL gives "CREATEPRIVATEDESK -b10 -n6 -s0 ".
			String cmd = "CREATEPRIVATEDESK ";

			// By bet
			if (_DeskSelectionType == PokerDeskSelectionType.Inserts) {
				cmd += "-b{0} ".F(_MinBet); // min bet
			}

			// Pro desks send only -P1, plus -b when selecting by bet, and skip difficulty, seat
			// count and speed.
			if (_Pro) {
				cmd += "-P1 ";
			} else {

				// By difficulty
				if (_DeskSelectionType == PokerDeskSelectionType.Difficulty) {
					// The difficulty is shifted by one, and ToString("D") writes the enum's
					// number, so a difficulty of value 0 goes out as -a1.
					cmd += "-a{0} ".F(((PokerTableDifficulty)((int)_Difficulty + 1)).ToString("D")); // role (difficulty)
				}

				cmd += "-n{0} ".F(_Places); // count
				// speed
				switch (_Speed) {
					case PokerSpeedType.NORMAL:
						cmd += "-s0 ";
						break;
					case PokerSpeedType.FAST:
						cmd += "-s1 ";
						break;
				}
			}

			return cmd;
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
							var DeskNode = _Packet.SelectSingleElement("/R/P/DESK");
							// An OK reply without a DESK node throws, so the catch records a
							// generic error and IsOK stays false.
							if (DeskNode != null) {
								IsOK = true;
								m_DeskId = DeskNode.GetULongAttr("ID");
							} else
								throw new Exception ("Error in CREATEPRIVATEDESK: can't find 'DESK' node");
						}
					} else
						throw new Exception("Error in CREATEPRIVATEDESK: can't find 'CODE' attribute in R node");
				}
			}
			catch(Exception ex) {
				Print.LogException(ex);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
