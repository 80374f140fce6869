// The game server's plain stand-in: the buddies family (GETBUDDYLIST), answered from the buddy lists it keeps per player in memory, and the invite info page of its HTTP side.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// Each player's buddies (both ways: a friendship is kept for both players). Other handlers
	/// make friendships with Befriend and end them with Unfriend.
	/// </summary>
	public static class SocialHandlers
	{
		/// <summary>Chips the invitation's redeem code gives; friends that give the whole reward.</summary>
		public const long INVITE_REWARD = 10000;
		public const int INVITE_MAX = 5;

		private static readonly Dictionary<long, HashSet<long>> m_Buddies = new Dictionary<long, HashSet<long>>();

		public static void Register(Server _Server)
		{
			_Server.Handle("GETBUDDYLIST", GetBuddyList);
		}

		#region Friendships
		/// <summary>
		/// Makes two players buddies (call under Accounts.Sync).
		/// </summary>
		public static void Befriend(long _A, long _B)
		{
			if (_A == _B)
				return;
			Buddies(_A).Add(_B);
			Buddies(_B).Add(_A);
		}

		/// <summary>
		/// Ends a friendship (call under Accounts.Sync).
		/// </summary>
		public static void Unfriend(long _A, long _B)
		{
			Buddies(_A).Remove(_B);
			Buddies(_B).Remove(_A);
		}

		/// <summary>
		/// Tells the player's buddies that he came online (his first open connection logged in) or left (his last one
		/// closed): FRIEND_STATUS M ID ONLINE, as FriendStatusChangedEventArgs reads it.
		/// </summary>
		public static void Status(Server _Server, UserAccount _Account, bool _Online)
		{
			if (_Account == null || _Server.Connections.Count(_Other => _Other.IsOpen && _Other.Account != null && _Other.Account.ID == _Account.ID) != (_Online ? 1 : 0))
				return;
			List<long> buddies;
			lock (_Server.Accounts.Sync)
				buddies = Buddies(_Account.ID).ToList();
			string xml = LobbyHandlers.Notify("FRIEND_STATUS", new XElement("M", new XAttribute("ID", _Account.ID), new XAttribute("ONLINE", _Online ? 1 : 0)));
			foreach (long id in buddies)
				_Server.Push(id, xml);
		}

		private static HashSet<long> Buddies(long _AccountID)
		{
			HashSet<long> buddies;
			if (!m_Buddies.TryGetValue(_AccountID, out buddies))
			{
				buddies = new HashSet<long>();
				m_Buddies[_AccountID] = buddies;
			}
			return buddies;
		}
		#endregion

		#region Invitations
		/// <summary>
		/// The HTTP side's invite info (InviteManager.LoadInviteInfo: "GET poker/automation/invite_info.php?..&amp;userID={id}"):
		/// INVITES with the player's offer, an INVITE whose REDEEM code REDEEM then takes once a player; none for an
		/// unknown player. Null for other pages.
		/// </summary>
		public static string Page(Server _Server, string _Method, string _Path, string _Target)
		{
			if (_Method != "GET" || _Path != "poker/automation/invite_info.php")
				return null;
			long id;
			long.TryParse(System.Web.HttpUtility.ParseQueryString(_Target.Contains("?") ? _Target.Substring(_Target.IndexOf('?') + 1) : string.Empty)["userID"], out id);
			XElement invites = new XElement("INVITES");
			if (_Server.Accounts.Find(id) != null)
			{
				string code = "INVITE" + id;
				lock (_Server.Accounts.Sync)
					ProgressHandlers.RedeemCodes[code] = INVITE_REWARD;
				invites.Add(new XElement("INVITE", new XAttribute("NAME", "chips"), new XAttribute("DESCR", INVITE_REWARD.ToString("N0", System.Globalization.CultureInfo.InvariantCulture)),
					new XAttribute("TEXT", "Each friend who joins with your code gets " + INVITE_REWARD + " chips"), new XAttribute("ICON", "invite_chips"),
					new XAttribute("REDEEM", code), new XAttribute("PROGRESS", 0), new XAttribute("MAX", INVITE_MAX)));
			}
			return invites.ToString();
		}
		#endregion

		#region Handlers
		/// <summary>
		/// "GETBUDDYLIST": /R/P/BLST/BDY, one per buddy with the attributes PlayerInfo(XElement)
		/// reads (as the login's PLAYER), ONLINE 1 while the buddy has an open connection.
		/// </summary>
		private static void GetBuddyList(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			Server server = _Connection.Server;
			HashSet<long> online = new HashSet<long>(server.Connections
				.Where(_Other => _Other.IsOpen && _Other.Account != null)
				.Select(_Other => _Other.Account.ID));
			XElement list = new XElement("BLST");
			List<long> buddies;
			lock (server.Accounts.Sync)
				buddies = Buddies(account.ID).OrderBy(_ID => _ID).ToList();
			foreach (long id in buddies)
			{
				UserAccount buddy = server.Accounts.Find(id);
				if (buddy == null)
					continue;
				XElement node;
				lock (server.Accounts.Sync)
					node = LoginHandlers.Player(buddy);
				node.Name = "BDY";
				node.SetAttributeValue("ONLINE", online.Contains(id) ? 1 : 0);
				list.Add(node);
			}
			_Connection.Reply(_Command, list);
		}
		#endregion
	}
}
