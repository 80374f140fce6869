// The game server's plain stand-in: the login family (LOGINGUEST, LOGIN, LOGINTOKEN, CREATEPROFILE), answered from its in-memory accounts.
using System;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// The client appends its login params (-V -A -Z -v -q -U -m -l -L -e) to these commands; they
	/// are accepted and ignored. A failed login is ERROR with ERROR_ID (CreateProfile.cs builds the
	/// language key "LOGIN_ERROR_" + ERROR_ID from it) and MSG, the text the other logins show.
	/// </summary>
	public static class LoginHandlers
	{
		public static void Register(Server _Server)
		{
			_Server.Handle("LOGINGUEST", LoginGuest);
			_Server.Handle("LOGIN", Login);
			_Server.Handle("LOGINTOKEN", LoginToken);
			_Server.Handle("CREATEPROFILE", CreateProfile);
		}

		#region Handlers
		/// <summary>
		/// "LOGINGUEST -n{nick}": the guest of this nick (the client's nick is made from its device
		/// id), created on first use.
		/// </summary>
		private static void LoginGuest(Connection _Connection, Command _Command)
		{
			string nick = _Command.Get('n', string.Empty).Trim();
			if (nick.Length == 0)
			{
				Refuse(_Connection, _Command, "BAD_NICK");
				return;
			}
			bool created;
			UserAccount account = _Connection.Server.Accounts.Guest(nick, out created);
			SignIn(_Connection, _Command, account, created);
		}

		/// <summary>
		/// "LOGIN -u{login} -p{password} -s1": an e-mail account made by CREATEPROFILE.
		/// </summary>
		private static void Login(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Server.Accounts.FindByLogin(_Command.Get('u'));
			if (account == null || account.Password != _Command.Get('p', string.Empty))
			{
				Refuse(_Connection, _Command, "WRONG_PASSWORD");
				return;
			}
			SignIn(_Connection, _Command, account, false);
		}

		/// <summary>
		/// "LOGINTOKEN -t{token}": any token a login of this server issued.
		/// </summary>
		private static void LoginToken(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Server.Accounts.FindByToken(_Command.Raw('t'));
			if (account == null)
			{
				Refuse(_Connection, _Command, "BAD_TOKEN");
				return;
			}
			SignIn(_Connection, _Command, account, false);
		}

		/// <summary>
		/// "CREATEPROFILE -u{login} -p{password} -n{nick} {login params}": e-mail sign-up. The client
		/// then sends LOGIN with the same login and password. OK carries an empty payload.
		/// </summary>
		private static void CreateProfile(Connection _Connection, Command _Command)
		{
			string login = _Command.Get('u', string.Empty).Trim();
			string password = _Command.Get('p', string.Empty);
			if (login.Length == 0 || login.IndexOf('@') <= 0)
			{
				Refuse(_Connection, _Command, "BAD_LOGIN");
				return;
			}
			if (password.Length == 0)
			{
				Refuse(_Connection, _Command, "BAD_PASSWORD");
				return;
			}
			UserAccount account = _Connection.Server.Accounts.Create(login, password, _Command.Get('n', string.Empty));
			if (account == null)
			{
				Refuse(_Connection, _Command, "LOGIN_EXISTS");
				return;
			}
			_Connection.Server.Log(string.Format("#{0} profile {1} created as player {2}", _Connection.ID, login, account.ID));
			_Connection.Reply(_Command);
		}
		#endregion

		#region Login reply
		private static readonly System.Collections.Generic.Dictionary<string, string> MESSAGES = new System.Collections.Generic.Dictionary<string, string> {
			{ "BAD_NICK", "Enter a nick" },
			{ "WRONG_PASSWORD", "Wrong e-mail or password" },
			{ "BAD_TOKEN", "Please log in again" },
			{ "BAD_LOGIN", "Enter a valid e-mail" },
			{ "BAD_PASSWORD", "Enter a password" },
			{ "LOGIN_EXISTS", "This e-mail is already registered" },
		};

		private static void Refuse(Connection _Connection, Command _Command, string _ErrorID)
		{
			_Connection.Fail(_Command, MESSAGES[_ErrorID], _ErrorID);
		}

		private static void SignIn(Connection _Connection, Command _Command, UserAccount _Account, bool _Created)
		{
			string token = _Connection.Server.Accounts.IssueToken(_Account);
			_Connection.Account = _Account;
			SocialHandlers.Status(_Connection.Server, _Account, true);
			XNode[] payload;
			lock (_Connection.Server.Accounts.Sync)
				payload = LoginPayload(_Account, token, _Created);
			_Connection.Reply(_Command, payload);
		}

		/// <summary>
		/// The payload of every successful login: LOGIN (VALUE 0 = logged in here, no redirect),
		/// PLAYER (the attributes PlayerInfo(XElement) reads), then the lists; the marathon and quests
		/// are the player's own.
		/// </summary>
		public static XNode[] LoginPayload(UserAccount _Account, string _Token, bool _Created)
		{
			return new XNode[]
			{
				new XElement("LOGIN",
					new XAttribute("VALUE", 0), new XAttribute("SERVER_ID", Catalogue.SERVER_ID), new XAttribute("AUTHTOKEN", _Token),
					new XAttribute("ACCOUNT_CREATED", _Created ? 1 : 0), new XAttribute("ACCOUNT_LINKED", 0),
					new XAttribute("SOC_AVATAR", string.Empty), new XAttribute("ESSENTIAL_UPDATE", 0), new XAttribute("UPDATE_PATH", string.Empty),
					new XAttribute("LOTTERY", 0), new XAttribute("MAX_LOTTERY_WIN", ProgressHandlers.MaxLotteryWin), new XAttribute("FB_BONUS", 0),
					new XAttribute("FB_REG_BONUS", 0), new XAttribute("SELL_COEFF", 1)),
				Player(_Account),
				Catalogue.Desks(),
				Catalogue.DeskTypes(),
				new XElement("PRODESKTYPES"),
				Catalogue.SitNGoDeskTypes(),
				Catalogue.ShootoutDeskTypes(),
				Catalogue.RouletteCategoryList(),
				Catalogue.BlackjackCategoryList(),
				Catalogue.Shop(),
				ProgressHandlers.Quests(_Account.ID),
				Catalogue.CollectionList(),
				Catalogue.Achievements(),
				Catalogue.Cups(),
				Catalogue.Pedestals(),
				Catalogue.WeeklyTournaments(DateTime.UtcNow),
				ProgressHandlers.Marathon(_Account.ID),
				new XElement("ABTESTS"),
				Catalogue.GameList(),
			};
		}

		/// <summary>
		/// PLAYER as PlayerInfo(XElement) reads it (call under Accounts.Sync); dates are Unix seconds.
		/// </summary>
		public static XElement Player(UserAccount _Account)
		{
			return new XElement("PLAYER",
				new XAttribute("ID", _Account.ID), new XAttribute("NICK", _Account.Nick),
				new XAttribute("AMOUNT", _Account.Chips), new XAttribute("GOLD_AMOUNT", _Account.Gold),
				new XAttribute("LEVEL", _Account.Level), new XAttribute("TNL", 0),
				new XAttribute("EMAIL", _Account.Login), new XAttribute("REAL_LOGIN", _Account.Login),
				new XAttribute("VIP", _Account.Vip ? 1 : 0), new XAttribute("LOTTERY_TICKETS", _Account.LotteryTickets),
				new XAttribute("REGDATE", new DateTimeOffset(_Account.RegDate).ToUnixTimeSeconds()),
				new XAttribute("LASTLOGIN", new DateTimeOffset(_Account.LastLogin).ToUnixTimeSeconds()),
				new XAttribute("ONLINE", 1), new XAttribute("SHOOTOUTLEVEL", TournamentHandlers.ShootoutLevel(_Account.ID)),
				new XAttribute("WEEKLY_POINTS_AMOUNT", TournamentHandlers.WeeklyPoints(_Account.ID)),
				new XAttribute("STATUS", ProgressHandlers.GetStatus(_Account.ID)),
				LobbyHandlers.TopItems(_Account.ID));
		}
		#endregion
	}
}
