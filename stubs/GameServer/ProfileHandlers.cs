// The game server's plain stand-in: the push token and social login bonus commands, and the web pages of the profile and settings jobs (the support form, complaints about a player, the screenshot upload, the statistics log), kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// SETPUSHTOKEN and SEEFACEBOOKREGBONUS, and the pages the client posts to over HTTP: its
	/// settings point the support, base and statistics hosts at the stand-in's port. Each post is
	/// checked against the account it names (ID and token) and kept in Posts, newest last.
	/// </summary>
	public static class ProfileHandlers
	{
		#region Types
		/// <summary>A post that reached a page: the page's path and the form's fields (or the query's).</summary>
		public sealed class Post
		{
			public string Path;
			public Dictionary<string, string> Fields;
			public byte[] Body;
		}
		#endregion

		#region Constants
		/// <summary>The chips a guest gets for linking a social network account.</summary>
		public const long SOCIAL_LOGIN_BONUS = 5000;
		#endregion

		#region Fields
		private static readonly Dictionary<long, string> m_PushTokens = new Dictionary<long, string>();
		private static readonly List<Post> m_Posts = new List<Post>();
		private static readonly string[] REPORT_TOPICS = { "avatar", "status", "chat", "trade" };
		/// <summary>The help site's pages (the help centre's tabs, the store's terms, the lottery's rules).</summary>
		private static readonly string[] HELP_PAGES = { "poker/rules", "roulette/rules", "blackjack/rules", "common/faq", "common/terms-of-use", "common/lottery" };
		#endregion

		public static void Register(Server _Server)
		{
			_Server.Handle("SETPUSHTOKEN", SetPushToken);
			_Server.Handle("SEEFACEBOOKREGBONUS", SeeFacebookRegBonus);
		}

		/// <summary>The push token the player's device registered; null before one.</summary>
		public static string PushToken(long _AccountID)
		{
			string token;
			lock (m_PushTokens)
				return m_PushTokens.TryGetValue(_AccountID, out token) ? token : null;
		}

		/// <summary>The posts kept so far (a copy).</summary>
		public static List<Post> Posts
		{
			get { lock (m_Posts) return new List<Post>(m_Posts); }
		}

		/// <summary>
		/// The reply body of a page of this family, or null when the request is not one of them:
		/// "client/form" (a support request: ok with a ticket number), "client/report/{topic}" (a
		/// complaint about a player who exists), "poker/content_upload.php" (a screenshot: the url it
		/// is kept under when the checksum holds), "logs" (statistics events, one a line) and, on GET, the
		/// "metrics" events (kept with their query, as the logs) and a help site's page (a plain page
		/// naming the page and the language asked).
		/// </summary>
		public static string Page(Server _Server, string _Method, string _Path, string _Target, byte[] _Body)
		{
			Dictionary<string, string> query = Form(_Target.Contains('?') ? _Target.Substring(_Target.IndexOf('?') + 1) : string.Empty);
			if (_Method == "GET" && HELP_PAGES.Contains(_Path))
				return "<html><body><h1>" + _Path + "</h1><p>" + (query.ContainsKey("lang") ? query["lang"] : string.Empty) + "</p></body></html>";
			if (_Method == "GET" && _Path == "metrics")
				return Keep(_Path, query, _Body, null);
			if (_Method != "POST")
				return null;
			if (_Path == "logs")
				return Keep(_Path, query, _Body, null);
			if (_Path == "poker/content_upload.php")
				return Upload(_Server, query, _Body);
			bool report = _Path.StartsWith("client/report/", StringComparison.Ordinal) && REPORT_TOPICS.Contains(_Path.Substring(14));
			if (_Path != "client/form" && !report)
				return null;

			Dictionary<string, string> fields = FormOf(_Body);
			if (Owner(_Server, fields.ContainsKey("account_id") ? fields["account_id"] : null, fields.ContainsKey("token") ? fields["token"] : null) == null)
				return "{\"error\":\"BAD_TOKEN\"}";
			if (report)
			{
				long disturber;
				if (!fields.ContainsKey("disturber_id") || !long.TryParse(fields["disturber_id"], out disturber) || _Server.Accounts.Find(disturber) == null)
					return "{\"error\":\"PLAYER_NOT_FOUND\"}";
			}
			else if (!fields.ContainsKey("comment") || fields["comment"].Trim().Length == 0)
				return "{\"error\":\"EMPTY_REQUEST\"}";
			return Keep(_Path, fields, _Body, null);
		}

		#region Handlers
		/// <summary>
		/// "SETPUSHTOKEN -t{token} -q{remote type}": the device's push token, kept for the player.
		/// </summary>
		private static void SetPushToken(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			string token = _Command.Get('t', string.Empty);
			if (account == null)
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
			else if (string.IsNullOrEmpty(token))
				_Connection.Fail(_Command, "BAD_PUSH_TOKEN");
			else
			{
				lock (m_PushTokens)
					m_PushTokens[account.ID] = token;
				_Connection.Reply(_Command);
			}
		}

		/// <summary>
		/// "SEEFACEBOOKREGBONUS": /R/P/FB_REG_BONUS VALUE, the bonus for linking a social network
		/// account: SOCIAL_LOGIN_BONUS for a guest, 0 for a registered player.
		/// </summary>
		private static void SeeFacebookRegBonus(Connection _Connection, Command _Command)
		{
			UserAccount account = _Connection.Account;
			if (account == null)
				_Connection.Fail(_Command, "NOT_LOGGED_IN");
			else
				_Connection.Reply(_Command, new XElement("FB_REG_BONUS", new XAttribute("VALUE", account.IsGuest ? SOCIAL_LOGIN_BONUS : 0)));
		}
		#endregion

		#region Private
		/// <summary>
		/// The screenshot: the JPEG is the body; chksumm is MD5(MD5(image)[8..32] + userId + token). The
		/// reply names the url unquoted: the client takes the first quoted value after "url".
		/// </summary>
		private static string Upload(Server _Server, Dictionary<string, string> _Query, byte[] _Body)
		{
			string userID = _Query.ContainsKey("userId") ? _Query["userId"] : null;
			string token = _Query.ContainsKey("token") ? _Query["token"] : null;
			if (Owner(_Server, userID, token) == null)
				return "{\"error\":\"BAD_TOKEN\"}";
			string image = MD5Hex(_Body);
			if (_Body.Length == 0 || !_Query.ContainsKey("chksumm") || _Query["chksumm"] != MD5Hex(Encoding.UTF8.GetBytes(image.Substring(8, 24) + userID + token)))
				return "{\"error\":\"BAD_CHECKSUM\"}";
			return Keep("poker/content_upload.php", _Query, _Body, "{url:\"http://base.localhost:" + _Server.Options.HttpPort + "/poker/content/" + image + ".jpg\"}");
		}

		private static string Keep(string _Path, Dictionary<string, string> _Fields, byte[] _Body, string _Reply)
		{
			lock (m_Posts)
			{
				m_Posts.Add(new Post { Path = _Path, Fields = _Fields, Body = _Body });
				return _Reply ?? "{\"result\":\"ok\",\"id\":" + m_Posts.Count + "}";
			}
		}

		private static UserAccount Owner(Server _Server, string _ID, string _Token)
		{
			long id;
			UserAccount account = long.TryParse(_ID, out id) ? _Server.Accounts.Find(id) : null;
			return account != null && !string.IsNullOrEmpty(_Token) && account.Token == _Token ? account : null;
		}

		/// <summary>The fields of a form: urlencoded, or multipart (a file part keeps its bytes as Latin-1 text).</summary>
		private static Dictionary<string, string> FormOf(byte[] _Body)
		{
			string text = Encoding.Latin1.GetString(_Body);
			if (!text.StartsWith("--", StringComparison.Ordinal))
				return Form(Encoding.UTF8.GetString(_Body));
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (Match part in Regex.Matches(text, "name=\"?([^\";\\r\\n]+)\"?[^\\r\\n]*\\r\\n(?:[^\\r\\n]+\\r\\n)*\\r\\n(.*?)\\r\\n--", RegexOptions.Singleline))
				fields[part.Groups[1].Value] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(part.Groups[2].Value));
			return fields;
		}

		private static Dictionary<string, string> Form(string _Text)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in _Text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int equals = pair.IndexOf('=');
				string name = Uri.UnescapeDataString((equals < 0 ? pair : pair.Substring(0, equals)).Replace('+', ' '));
				fields[name] = equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
			}
			return fields;
		}

		private static string MD5Hex(byte[] _Data)
		{
			using (MD5 md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(_Data).Select(b => b.ToString("x2")));
		}
		#endregion
	}
}
