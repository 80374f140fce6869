// The game server's plain stand-in: one command line of the client ("VERB -aVALUE -bVALUE -x7") and the replies built for it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace GameServer
{
	/// <summary>
	/// A command as Network/Packet.cs sends it: a verb, then switches "-&lt;letter&gt;&lt;value&gt;"
	/// split on spaces. A word that does not start with "-" and a letter belongs to the switch
	/// before it. Values are URL-unescaped (the client escapes free text with WWW.EscapeURL, space
	/// as '+'); Raw gives them as sent. When a letter repeats, the first value counts (switches the
	/// client appends after the command's own, e.g. its login params, cannot override them).
	/// "-x&lt;ID&gt;" marks a request: it gets exactly one reply, Ok or Error; without it nothing is
	/// answered.
	/// </summary>
	public sealed class Command
	{
		private readonly Dictionary<char, string> m_Raw = new Dictionary<char, string>();

		public string Text { get; private set; }
		public string Verb { get; private set; }
		/// <summary>
		/// The "-x" value as sent, or null for a command that expects no reply.
		/// </summary>
		public string RequestID { get; private set; }

		public bool IsRequest
		{
			get { return RequestID != null; }
		}

		public IEnumerable<char> Switches
		{
			get { return m_Raw.Keys; }
		}

		public static Command Parse(string _Text)
		{
			Command command = new Command();
			command.Text = _Text ?? string.Empty;
			string[] words = command.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			command.Verb = words.Length > 0 ? words[0] : string.Empty;

			char current = '\0';
			StringBuilder value = null;
			for (int i = 1; i <= words.Length; i++)
			{
				string word = i < words.Length ? words[i] : null;
				bool isSwitch = word != null && word.Length >= 2 && word[0] == '-' && char.IsAsciiLetter(word[1]);
				if (word != null && !isSwitch)
				{
					if (value != null)
						value.Append(' ').Append(word);
					continue;
				}
				if (value != null && !command.m_Raw.ContainsKey(current))
					command.m_Raw[current] = value.ToString();
				if (word != null)
				{
					current = word[1];
					value = new StringBuilder(word.Substring(2));
				}
			}

			string id;
			if (command.m_Raw.TryGetValue('x', out id))
				command.RequestID = id;
			return command;
		}

		public bool Has(char _Switch)
		{
			return m_Raw.ContainsKey(_Switch);
		}

		public string Raw(char _Switch, string _Default = null)
		{
			string value;
			return m_Raw.TryGetValue(_Switch, out value) ? value : _Default;
		}

		public string Get(char _Switch, string _Default = null)
		{
			string value;
			return m_Raw.TryGetValue(_Switch, out value) ? HttpUtility.UrlDecode(value) : _Default;
		}

		public long GetLong(char _Switch, long _Default = 0)
		{
			long value;
			return long.TryParse(Raw(_Switch), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : _Default;
		}

		public int GetInt(char _Switch, int _Default = 0)
		{
			int value;
			return int.TryParse(Raw(_Switch), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : _Default;
		}

		public double GetDouble(char _Switch, double _Default = 0)
		{
			double value;
			return double.TryParse(Raw(_Switch), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : _Default;
		}

		#region Replies
		/// <summary>
		/// &lt;R&gt;&lt;R ID=".." CODE="OK"/&gt;&lt;P&gt;payload&lt;/P&gt;&lt;/R&gt;, or null when the command is not a request.
		/// </summary>
		public string Ok(string _Payload = "")
		{
			if (!IsRequest)
				return null;
			return "<R><R ID=\"" + Esc(RequestID) + "\" CODE=\"OK\"/><P>" + _Payload + "</P></R>";
		}

		public string Ok(params XNode[] _Payload)
		{
			StringBuilder text = new StringBuilder();
			foreach (XNode node in _Payload)
				if (node != null)
					text.Append(node.ToString(SaveOptions.DisableFormatting));
			return Ok(text.ToString());
		}

		/// <summary>
		/// &lt;R&gt;&lt;R ID=".." CODE="ERROR" MSG=".." [ERROR_ID=".."]/&gt;&lt;/R&gt;, or null when the
		/// command is not a request. CreateProfile.cs and AddBuddy.cs read ERROR_ID.
		/// </summary>
		public string Error(string _Message, string _ErrorID = null)
		{
			if (!IsRequest)
				return null;
			return "<R><R ID=\"" + Esc(RequestID) + "\" CODE=\"ERROR\" MSG=\"" + Esc(_Message) + "\""
				+ (_ErrorID != null ? " ERROR_ID=\"" + Esc(_ErrorID) + "\"" : string.Empty) + "/></R>";
		}

		/// <summary>
		/// Escapes text for an XML attribute or element.
		/// </summary>
		public static string Esc(string _Text)
		{
			if (string.IsNullOrEmpty(_Text))
				return string.Empty;
			return _Text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}
		#endregion

		/// <summary>
		/// The text for the log, with the password switch of the login commands hidden.
		/// </summary>
		public string LogText
		{
			get
			{
				string password = Raw('p');
				if (string.IsNullOrEmpty(password) || (Verb != "LOGIN" && Verb != "CREATEPROFILE"))
					return Text;
				return Text.Replace(" -p" + password, " -p***");
			}
		}

		public override string ToString()
		{
			return Text;
		}
	}
}
