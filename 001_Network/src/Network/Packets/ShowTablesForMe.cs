/*
 * Asks the server which table category suits the player in a given game and returns that category
 * id. Command maps the game to its request name. The reply's CATEGORY ID attribute is stored and
 * passed to the caller's success.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class ShowTablesForMe : Packet
	{
		private int m_Category;

		public ShowTablesForMe(GameID _GameID, Action<int> _Success, Action<string> _Failed) : base(Command(_GameID), null, _Failed, null)
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Category);
			};
		}

		private static string Command(GameID _GameID)
		{
			switch (_GameID)
			{
				case GameID.ROULETTE: return "ROULETTE_SHOWTABLESFORME";
				// Poker sends plain DESKS with no flags, unlike the named roulette and blackjack
				// requests.
				case GameID.POKER: return "DESKS";
				case GameID.BLACKJACK: return "BLACKJACK_SHOWTABLESFORME";
				// Any other GameID sends the literal command "Unknown".
				default: return "Unknown";
			}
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
								// A missing ID attribute yields 0.
								m_Category = _Packet.SelectSingleElement("/R/P/CATEGORY").GetIntAttr("ID", 0);
								IsOK = true;
							}
						}
					}
					else
					{
						throw new System.Exception("Error in HOWTABLESFORME response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _E)
			{
				Print.LogException(_E);
				// Reached for a missing CODE attribute or any exception while reading CATEGORY.
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
