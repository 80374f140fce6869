// The game server's plain stand-in: the accounts it knows, kept in memory for its lifetime (no database).
using System;
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>
	/// One player. Fields are read and changed by the handlers under the owning Accounts' lock
	/// (Accounts.Sync).
	/// </summary>
	public sealed class UserAccount
	{
		public long ID;
		/// <summary>
		/// The e-mail login; empty for a guest.
		/// </summary>
		public string Login = string.Empty;
		public string Password = string.Empty;
		public string Nick = string.Empty;
		public bool IsGuest;
		public long Chips;
		public long Gold;
		public int Level = 1;
		public int LotteryTickets = 1;
		public bool Vip;
		/// <summary>
		/// The token issued by the last login; every token issued stays valid for LOGINTOKEN.
		/// </summary>
		public string Token = string.Empty;
		public DateTime RegDate = DateTime.UtcNow;
		public DateTime LastLogin = DateTime.UtcNow;
	}

	/// <summary>
	/// Accounts by ID, e-mail login, guest nick and token. IDs count up from FIRST_ID.
	/// </summary>
	public sealed class Accounts
	{
		public const long FIRST_ID = 1000;
		public const long START_CHIPS = 10000;
		public const long START_GOLD = 10;

		private readonly object m_Lock = new object();
		private readonly Dictionary<long, UserAccount> m_ByID = new Dictionary<long, UserAccount>();
		private readonly Dictionary<string, UserAccount> m_ByLogin = new Dictionary<string, UserAccount>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, UserAccount> m_Guests = new Dictionary<string, UserAccount>(StringComparer.Ordinal);
		private readonly Dictionary<string, UserAccount> m_ByToken = new Dictionary<string, UserAccount>(StringComparer.Ordinal);
		private long m_NextID = FIRST_ID;

		/// <summary>
		/// Lock this to read or change several accounts' fields together.
		/// </summary>
		public object Sync
		{
			get { return m_Lock; }
		}

		public List<UserAccount> All
		{
			get { lock (m_Lock) return new List<UserAccount>(m_ByID.Values); }
		}

		/// <summary>
		/// The guest playing under this nick; created on its first use (_Created true).
		/// </summary>
		public UserAccount Guest(string _Nick, out bool _Created)
		{
			lock (m_Lock)
			{
				UserAccount account;
				_Created = !m_Guests.TryGetValue(_Nick, out account);
				if (_Created)
				{
					account = New(_Nick);
					account.IsGuest = true;
					m_Guests[_Nick] = account;
				}
				return account;
			}
		}

		/// <summary>
		/// An e-mail account; null when the login is taken (logins compare without case).
		/// </summary>
		public UserAccount Create(string _Login, string _Password, string _Nick)
		{
			lock (m_Lock)
			{
				if (m_ByLogin.ContainsKey(_Login))
					return null;
				UserAccount account = New(_Nick);
				account.Login = _Login;
				account.Password = _Password ?? string.Empty;
				m_ByLogin[_Login] = account;
				return account;
			}
		}

		public UserAccount Find(long _ID)
		{
			lock (m_Lock)
			{
				UserAccount account;
				return m_ByID.TryGetValue(_ID, out account) ? account : null;
			}
		}

		public UserAccount FindByLogin(string _Login)
		{
			lock (m_Lock)
			{
				UserAccount account;
				return _Login != null && m_ByLogin.TryGetValue(_Login, out account) ? account : null;
			}
		}

		public UserAccount FindByToken(string _Token)
		{
			lock (m_Lock)
			{
				UserAccount account;
				return !string.IsNullOrEmpty(_Token) && m_ByToken.TryGetValue(_Token, out account) ? account : null;
			}
		}

		/// <summary>
		/// Issues a new token for a login and stamps the login time.
		/// </summary>
		public string IssueToken(UserAccount _Account)
		{
			lock (m_Lock)
			{
				string token = Guid.NewGuid().ToString();
				_Account.Token = token;
				_Account.LastLogin = DateTime.UtcNow;
				m_ByToken[token] = _Account;
				return token;
			}
		}

		private UserAccount New(string _Nick)
		{
			UserAccount account = new UserAccount
			{
				ID = m_NextID++,
				Nick = _Nick ?? string.Empty,
				Chips = START_CHIPS,
				Gold = START_GOLD,
			};
			m_ByID[account.ID] = account;
			return account;
		}
	}
}
