// The game server's plain stand-in: the achievements family (GETACHIEVEMENTS, CLAIMACHIEVEMENTREWARD), answered from the players' progress it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The achievements are those of the login list (Catalogue.Achievements). Each player's
	/// progress is kept here: LEVEL towards the achievement's DESIREDLEVEL, achieved once reached,
	/// claimed once its REWARD (chips) has been paid. Other handlers raise progress with Progress.
	/// </summary>
	public static class AchievementHandlers
	{
		private sealed class Progress
		{
			public long Level;
			public bool Claimed;
		}

		private static readonly Dictionary<long, Dictionary<ulong, Progress>> m_Progress = new Dictionary<long, Dictionary<ulong, Progress>>();

		public static void Register(Server _Server)
		{
			_Server.Handle("GETACHIEVEMENTS", GetAchievements);
			_Server.Handle("CLAIMACHIEVEMENTREWARD", ClaimAchievementReward);
		}

		#region Progress
		/// <summary>
		/// Adds _Amount to a player's progress on an achievement (call under Accounts.Sync).
		/// </summary>
		public static void AddProgress(long _AccountID, ulong _AchievementID, long _Amount)
		{
			Get(_AccountID, _AchievementID).Level += _Amount;
		}

		private static Progress Get(long _AccountID, ulong _AchievementID)
		{
			Dictionary<ulong, Progress> player;
			if (!m_Progress.TryGetValue(_AccountID, out player))
			{
				player = new Dictionary<ulong, Progress>();
				m_Progress[_AccountID] = player;
			}
			Progress progress;
			if (!player.TryGetValue(_AchievementID, out progress))
			{
				progress = new Progress();
				player[_AchievementID] = progress;
			}
			return progress;
		}

		/// <summary>
		/// The achievements of the login list: ID, DESIREDLEVEL, REWARD.
		/// </summary>
		private static IEnumerable<XElement> Descriptions()
		{
			return Catalogue.Achievements().Descendants("ACHIEVEMENT");
		}

		/// <summary>
		/// The player a list command names with -p (the caller by default); false, with the error
		/// sent, when nobody is logged in or the player is unknown.
		/// </summary>
		internal static bool NamedPlayer(Connection _Connection, Command _Command, out long _PlayerID)
		{
			_PlayerID = 0;
			if (_Connection.Account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return false;
			}
			_PlayerID = _Command.GetLong('p', _Connection.Account.ID);
			if (_Connection.Server.Accounts.Find(_PlayerID) == null)
			{
				_Connection.Fail(_Command, "PLAYER_NOT_FOUND");
				return false;
			}
			return true;
		}
		#endregion

		#region Handlers
		/// <summary>
		/// "GETACHIEVEMENTS -p{player}": /R/P/ACHIEVEMENTS/ACHIEVEMENT with ID, LEVEL, ACHIEVED (0/1)
		/// and CLAIMED (0/1) for every achievement, as Achievement(XElement) reads them.
		/// </summary>
		private static void GetAchievements(Connection _Connection, Command _Command)
		{
			long playerID;
			if (!NamedPlayer(_Connection, _Command, out playerID))
				return;
			XElement list = new XElement("ACHIEVEMENTS");
			lock (_Connection.Server.Accounts.Sync)
			{
				foreach (XElement descr in Descriptions())
				{
					ulong id = (ulong)descr.Attribute("ID");
					long desired = (long?)descr.Attribute("DESIREDLEVEL") ?? 0;
					Progress progress = Get(playerID, id);
					list.Add(new XElement("ACHIEVEMENT",
						new XAttribute("ID", id), new XAttribute("LEVEL", progress.Level),
						new XAttribute("ACHIEVED", progress.Level >= desired && desired > 0 ? 1 : 0),
						new XAttribute("CLAIMED", progress.Claimed ? 1 : 0)));
				}
			}
			_Connection.Reply(_Command, list);
		}

		/// <summary>
		/// "CLAIMACHIEVEMENTREWARD -a{id}": pays the REWARD chips of an achieved, unclaimed
		/// achievement of the player.
		/// </summary>
		private static void ClaimAchievementReward(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
			{
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
				return;
			}
			string id = _Command.Get('a', string.Empty);
			XElement descr = Descriptions().FirstOrDefault(_Descr => (string)_Descr.Attribute("ID") == id);
			if (descr == null)
			{
				_Connection.Fail(_Command, "ACHIEVEMENT_NOT_FOUND");
				return;
			}
			string error = null;
			lock (_Connection.Server.Accounts.Sync)
			{
				Progress progress = Get(account.ID, (ulong)descr.Attribute("ID"));
				long desired = (long?)descr.Attribute("DESIREDLEVEL") ?? 0;
				if (desired <= 0 || progress.Level < desired)
					error = "ACHIEVEMENT_NOT_ACHIEVED";
				else if (progress.Claimed)
					error = "ACHIEVEMENT_ALREADY_CLAIMED";
				else
				{
					progress.Claimed = true;
					account.Chips += (long)Math.Round((double?)descr.Attribute("REWARD") ?? 0);
				}
			}
			if (error != null)
				_Connection.Fail(_Command, error);
			else
			{
				_Connection.Reply(_Command);
				LobbyHandlers.PushBalance(_Connection.Server, account);
			}
		}
		#endregion
	}
}
