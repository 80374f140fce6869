/*
 * Loads the weekly tournament standings. The top places come from WeeklyTournamentPlace.ParseAll
 * on the TOP node, and each RANK element becomes one WeeklyTournamentRank. Both arrays are kept in
 * fields that the success closure passes on together. The cancel action reports "timeout".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Network.Packets
{
	public class SeeWeeklyTournament : Packet
	{
		private WeeklyTournamentPlace[] m_Top;
		private WeeklyTournamentRank[] m_Ranks;

		public SeeWeeklyTournament(Action<WeeklyTournamentPlace[], WeeklyTournamentRank[]> _Success, Action<string> _Failed) : base("SEEWEEKLYTN", null, _Failed, () =>
		{
			if (_Failed != null) _Failed("timeout");
		})
		{
			Success = delegate
			{
				if (_Success != null) _Success(m_Top, m_Ranks);
			};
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
						else if (codeAttribute.Value == "OK")
						{
							m_Top = WeeklyTournamentPlace.ParseAll(_Packet.SelectSingleElement("/R/P/WEEKLY_TN/TOP"));
							List<WeeklyTournamentRank> weeklyTournamentRanks = new List<WeeklyTournamentRank>();

							IEnumerable<XElement> ranks = _Packet.SelectElements("/R/P/WEEKLY_TN/RANKS/RANK");
							// With no RANK elements, or a null sequence, m_Ranks ends as an empty
							// array rather than null.
							if (ranks != null)
							{
								foreach (XElement rank in ranks)
								{
									weeklyTournamentRanks.Add(new WeeklyTournamentRank(rank));
								}
							}

							m_Ranks = weeklyTournamentRanks.ToArray();
							// Reached only when both parses finish, so a failure in either leaves
							// IsOK false and sets ErrorMSG to the invalid-format text.
							IsOK = true;
						}
					}
					else
					{
						throw new System.Exception("Error in SEEWEEKLYTN response format: Cant find 'CODE' attribute in R node");
					}
				}
			}
			catch (Exception _E)
			{
				Print.LogException(_E);
				ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
			}
		}
	}
}
