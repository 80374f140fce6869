using System;
using System.Linq;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ShowRouletteTables : Packet
	{
		private TableInfo[] m_Tables;

		/// <summary>
		/// Asks for at most _MaxTableCount tables of the given roulette types in the category, in the
		/// form of the other lobbies' table lists: "ROULETTE_SHOWTABLES -t{types} -c{category} -e{set}
		/// -v{access} -n{count}". The -e set takes 0 for empty tables, 1 for full ones and 2 (always) for
		/// the others, as DESKS does; -v takes 0 for public and 1 for private tables. _Success gets the
		/// tables of the reply.
		/// </summary>
		public ShowRouletteTables(RouletteType[] _Types, int _CategoryID, bool _ShowEmptyTables, bool _ShowFullTables, bool _ShowPublic, bool _ShowPrivate, uint _MaxTableCount, Action<TableInfo[]> _Success, Action<string> _Failed)
			: base(string.Format("ROULETTE_SHOWTABLES -t{0} -c{1} -e{2}2 -v{3} -n{4}",
				GenerateTablesList(_Types ?? new RouletteType[0]), _CategoryID,
				(_ShowEmptyTables ? "0|" : string.Empty) + (_ShowFullTables ? "1|" : string.Empty),
				_ShowPublic && _ShowPrivate ? "0|1" : (_ShowPrivate ? "1" : "0"), _MaxTableCount), null, _Failed, null)
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Tables);
			};
		}

		/// <summary>
		/// Joins type names with commas, e.g. two types become "A,B"; an empty array gives "".
		/// </summary>
		private static string GenerateTablesList(RouletteType[] _Types)
		{
			string[] typeNames = new string[_Types.Length];

			for (int i = 0; i < _Types.Length; i++)
			{
				typeNames[i] = _Types[i].ToString();
			}

			return string.Join(",", typeNames);
		}

		/// <summary>
		/// Tables are read from TABLES/TABLE only when CODE is OK.
		/// </summary>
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
							// The result is assigned before IsOK, so a parse failure leaves IsOK
							// false.
							m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/TABLES/TABLE"));
							IsOK = true;
						}
					}
					else
					{
						// A missing CODE is handled as a format error in the catch.
						throw new System.Exception("Error in SHOWTABLES response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _E)
			{
				// Parse failures are logged and reported as the localized generic error.
				Print.LogException(_E);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
