/*
 * Asks the server to look up users and hands back the desks the reply lists. One constructor sends
 * a user list built from the given players with -f0, the other sends only -f1. Both give the base
 * a null success and install their own closure, which reads m_Tables at call time. ResponseParser
 * fills that field from an OK reply.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets
{
	public class SearchUser : Packet
	{
		private TableInfo[] m_Tables;

		public SearchUser(PlayerInfo[] _Friends, Action<TableInfo[]> _Success, Action<string> _Failed) : base(string.Format("SEARCHUSER -u{0} -f0", Utility.GenerateUsersList(_Friends)), null, _Failed, null)
		{
			Success = delegate
			{
				// Reports null unless ResponseParser has already parsed an OK reply into m_Tables.
				if (_Success != null) _Success(m_Tables);
			};
		}

		public SearchUser(Action<TableInfo[]> _Success, Action<string> _Failed) : base("SEARCHUSER -f1", null, _Failed, null)
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Tables);
			};
		}

		public override void ResponseParser(XContainer _Packet)
		{
			try
			{
				XElement rElement = _Packet.SelectSingleElement("/R/R");
				if (rElement != null)
				{
					var codeAttribute = rElement.Attribute("CODE");
					if (codeAttribute != null)
					{
						// An ERROR reply copies MSG into ErrorMSG. Any CODE other than ERROR or OK
						// leaves both ErrorMSG and IsOK untouched.
						if (codeAttribute.Value == "ERROR")
						{
							ErrorMSG = rElement.GetStrAttr("MSG");
						}
						else if (codeAttribute.Value == "OK")
						{
							m_Tables = TableInfo.ParseAll(_Packet.SelectElements("/R/P/DESKS/DESK"));
							IsOK = true;
						}
					}
					else
					{
						throw new System.Exception("Error in SEARCHUSER response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _E)
			{
				// A missing CODE attribute and any parse exception both end here, logged, with the
				// localized invalid-format text in ErrorMSG.
				Print.LogException(_E);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
