// The game server's plain stand-in: the cups family (GETCUPS), answered from the cups it keeps per player in memory.
using System.Collections.Generic;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The cups a player has won (weekly tournaments give them): how many of each cup of the login
	/// list (Catalogue.Cups). Other handlers award them with Award.
	/// </summary>
	public static class CupHandlers
	{
		private static readonly Dictionary<long, Dictionary<int, int>> m_Cups = new Dictionary<long, Dictionary<int, int>>();

		public static void Register(Server _Server)
		{
			_Server.Handle("GETCUPS", GetCups);
		}

		/// <summary>
		/// Gives a player one more of a cup (call under Accounts.Sync).
		/// </summary>
		public static void Award(long _AccountID, int _CupID)
		{
			Dictionary<int, int> cups;
			if (!m_Cups.TryGetValue(_AccountID, out cups))
			{
				cups = new Dictionary<int, int>();
				m_Cups[_AccountID] = cups;
			}
			int count;
			cups.TryGetValue(_CupID, out count);
			cups[_CupID] = count + 1;
		}

		/// <summary>
		/// "GETCUPS -p{player}": /R/P/CUPS/CUP with ID and COUNT for each cup the player holds.
		/// </summary>
		private static void GetCups(Connection _Connection, Command _Command)
		{
			long playerID;
			if (!AchievementHandlers.NamedPlayer(_Connection, _Command, out playerID))
				return;
			XElement list = new XElement("CUPS");
			lock (_Connection.Server.Accounts.Sync)
			{
				Dictionary<int, int> cups;
				if (m_Cups.TryGetValue(playerID, out cups))
				{
					foreach (KeyValuePair<int, int> cup in cups)
						list.Add(new XElement("CUP", new XAttribute("ID", cup.Key), new XAttribute("COUNT", cup.Value)));
				}
			}
			_Connection.Reply(_Command, list);
		}
	}
}
