using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network
{
	/// <summary>
	/// The parts of the poker replies and events the poker table reads (OBSERVE, NEWHAND's state):
	/// the seated players, the seats held for buying players and the lists of numbers such as the
	/// table's seats ("0,2,4,6,8").
	/// </summary>
	public static partial class NetUtils
	{
		/// <summary>The players of a PLAYERS list, each read as PokerPlayerInfo (ID NICK D_PLACE ...).</summary>
		public static List<PokerPlayerInfo> ParseAllPokerPlayers(IEnumerable<XElement> _Players)
		{
			List<PokerPlayerInfo> players = new List<PokerPlayerInfo>();
			if (_Players == null)
				return players;
			foreach (XElement player in _Players)
			{
				if (player != null)
					players.Add(new PokerPlayerInfo(player));
			}
			return players;
		}

		/// <summary>The seats held for players who buy in (RESERVED/PLAYER: ID PLACE).</summary>
		public static ReservedPlace[] ParseReceivedPlaces(IEnumerable<XElement> _Places)
		{
			List<ReservedPlace> places = new List<ReservedPlace>();
			if (_Places != null)
			{
				foreach (XElement place in _Places)
				{
					if (place != null)
						places.Add(new ReservedPlace(place));
				}
			}
			return places.ToArray();
		}

		/// <summary>
		/// The numbers of a list such as "0,2,4" (commas, semicolons or spaces between them);
		/// what is not a number is skipped; null or empty gives an empty array.
		/// </summary>
		public static int[] ParseIntArray(string _Values)
		{
			List<int> values = new List<int>();
			if (!string.IsNullOrEmpty(_Values))
			{
				foreach (string part in _Values.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int value;
					if (int.TryParse(part.Trim(), out value))
						values.Add(value);
				}
			}
			return values.ToArray();
		}
	}
}
