using System;
using System.Linq;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ShowRouletteTables : Packet
	{
		private TableInfo[] m_Tables;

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
