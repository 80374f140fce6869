/*
 * Builds poker lobby table queries and parses their replies. ShowPokerTablesBase takes a ready
 * command, parses an OK reply into tables plus a START_ID value, and passes both to the caller's
 * success. ShowPokerTables picks the command. It uses either a fixed -P1 query or one that
 * GetCommand assembles from seat, speed, fullness, VIP, bet and difficulty filters. Every query
 * asks for at most 20 tables, and the filtered ones ask for public access. Each constructor also
 * sends a DESKS_REQUEST metrics event whose stake is "0" unless a minimum bet is given.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ShowPokerTablesBase : Packet
	{
		private TableInfo[] m_Tables;
		private ulong m_StartTableID;

		public ShowPokerTablesBase(string _Command, Action<TableInfo[], UInt64> _Success, Action<string> _Failed) : base(_Command, null, _Failed, null)
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Tables, m_StartTableID);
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
							m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/DESKS/DESK"));
							// When DESKS has no START_ID attribute the value is UInt64.MaxValue.
							m_StartTableID = _Packet.SelectSingleElement("/R/P/DESKS").GetULongAttr("START_ID", UInt64.MaxValue);
							IsOK = true;
						}
					}
					else
					{
						throw new System.Exception("Error in SHOWTABLES response format: Cant find 'CODE' attribute in R node");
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
	
	public class ShowPokerTables : ShowPokerTablesBase
	{
		/// <summary>
		/// Wire values for each filter, written after -p, -e, -w and -g respectively.
		/// </summary>
		private const string AnySeats = "0";
		private const string FiveSeats = "5";
		private const string NineSeats = "9";

		private const string ShowFullTables = "0|1|2";
		private const string HideFullTables = "0|2";

		private const string DoNotShowVIP = "0";
		private const string ShowOnlyVIP = "1";
		private const string ShowAllAndVIP = "2";

		private const string NormalSpeed = "0";
		private const string FastSpeed = "1";
		private const string AnySpeed = "0|1";

		/// <summary>
		/// Sends "DESKS -P1 -c20" with no seat, speed or VIP filter.
		/// </summary>
		public ShowPokerTables(Action<TableInfo[], UInt64> _Success, Action<string> _Failed) : base(GetProCommand(20), _Success, _Failed)
		{
            MetricsManager.instance.Send(MetricsEventType.DESKS_REQUEST, new Dictionary<string, string>
            {
                { "stake", "0" }
            });
        }

        public ShowPokerTables(PokerTableDifficulty _Difficulty, PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, Action<TableInfo[], UInt64> _Success, Action<string> _Failed) : base(GetCommand(PokerDeskSelectionType.Difficulty, _Difficulty, 20, _Seats, _Speed, _ShowFullTables, _ShowEmptyTables, _Vip, 0, PokerTableAccess.Public), _Success, _Failed)
		{
            MetricsManager.instance.Send(MetricsEventType.DESKS_REQUEST, new Dictionary<string, string>
            {
                { "stake", "0" }
            });
        }

        public ShowPokerTables(PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, Action<TableInfo[], UInt64> _Success, Action<string> _Failed) : base(GetCommand(PokerDeskSelectionType.Simple, PokerTableDifficulty.Easy, 20, _Seats, _Speed, _ShowFullTables, _ShowEmptyTables, _Vip, 0, PokerTableAccess.Public), _Success, _Failed)
		{
            MetricsManager.instance.Send(MetricsEventType.DESKS_REQUEST, new Dictionary<string, string>
            {
                { "stake", "0" }
            });
        }

        public ShowPokerTables(long _MinBet, PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, Action<TableInfo[], UInt64> _Success, Action<string> _Failed) : base(GetCommand(PokerDeskSelectionType.Inserts, PokerTableDifficulty.Easy, 20, _Seats, _Speed, _ShowFullTables, _ShowEmptyTables, _Vip, _MinBet, PokerTableAccess.Public), _Success, _Failed)
		{

            // The minimum bet doubles as the reported stake, so a bet of 500 sends stake "500".
            MetricsManager.instance.Send(MetricsEventType.DESKS_REQUEST, new Dictionary<string, string>
            {
                { "stake", _MinBet.ToString() }
            });
        }

		private static string GetProCommand(int _MaxTableCount)
		{
			return string.Format("DESKS -P1 -c{0}", _MaxTableCount);
		}

		/// <summary>
		/// Appends flags in a fixed order: -c, -p, -e, -g, -w, then -b or -a depending on the
		/// selection type, and -v last with no trailing space. Enum values outside the listed cases
		/// add no flag. Take Inserts, Nine seats, Fast, full tables shown, empty tables hidden, VIP
		/// All, bet 100 and count 20. That gives "DESKS -c20 -p9 -e1|2 -g1 -w2 -b100 -v" followed
		/// by the access enum's integer.
		/// </summary>
		private static string GetCommand(PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, int _MaxTableCount, PokerTableSeats _Seats, PokerTableSpeed _Speed, bool _ShowFullTables, bool _ShowEmptyTables, PokerTableVIP _Vip, long _MinBet, PokerTableAccess _Access)
		{
			string command = "DESKS ";
			// A count of 0 or less leaves out -c entirely.
			if (_MaxTableCount > 0)
			{
				command += string.Format("-c{0} ", _MaxTableCount);
			}
			switch (_Seats)
			{
				case PokerTableSeats.Any:
					{
						command += string.Format("-p{0} ", AnySeats);
						break;
					}
				case PokerTableSeats.Five:
					{
						command += string.Format("-p{0} ", FiveSeats);
						break;
					}
				case PokerTableSeats.Nine:
					{
						command += string.Format("-p{0} ", NineSeats);
						break;
					}
				default:
					break;
			}

			// Builds the table-fullness set: 0 for empty, 1 for full, and 2 in every case, so with
			// both flags off it sends -e2.
			command += "-e";
			if (_ShowEmptyTables)
			{
				command += "0|";
			}
			if (_ShowFullTables)
			{
				command += "1|";
			}
			command += "2 ";

			switch (_Speed)
			{
				case PokerTableSpeed.Any:
					{
						command += string.Format("-g{0} ", AnySpeed);
						break;
					}
				case PokerTableSpeed.Normal:
					{
						command += string.Format("-g{0} ", NormalSpeed);
						break;
					}
				case PokerTableSpeed.Fast:
					{
						command += string.Format("-g{0} ", FastSpeed);
						break;
					}
				default:
					break;
			}

			switch (_Vip)
			{
				case PokerTableVIP.DoNotShowVIP:
					{
						command += string.Format("-w{0} ", DoNotShowVIP);
						break;
					}
				case PokerTableVIP.OnlyVIP:
					{
						command += string.Format("-w{0} ", ShowOnlyVIP);
						break;
					}
				case PokerTableVIP.All:
					{
						command += string.Format("-w{0} ", ShowAllAndVIP);
						break;
					}
				default:
					break;
			}

			if (_DeskSelectionType == PokerDeskSelectionType.Inserts)
			{
				command += string.Format("-b{0} ", _MinBet);
			}

			// Simple selection adds neither -b nor -a. Difficulty is sent as its integer plus one,
			// so an enum value of 0 goes out as -a1.
			if (_DeskSelectionType == PokerDeskSelectionType.Difficulty)
			{
				command += string.Format("-a{0} ", (int)_Difficulty + 1);
			}

			// Carries the access enum as an integer, and every constructor here passes Public.
			command += string.Format("-v{0}", (int)_Access);

			return command;
		}
	}
}
