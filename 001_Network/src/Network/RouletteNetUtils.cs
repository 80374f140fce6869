/*
 * Builds a roulette spin event for a desk from an XML element. TIMEOUT arrives in milliseconds and
 * is clamped at zero before conversion to seconds, so 2500 gives 2.5 and -300 gives 0. Players and
 * bets come from the PLAYERS/PLAYER and BETS/BET children.
 */
using UnityEngine;
using System.Xml.Linq;
using Network;

namespace Network {
	public class RouletteNetUtils {
		public static GameActionSpinEventArgs ParseSpinEvent(ulong _DeskID, XElement _Event) {
			return new GameActionSpinEventArgs(_DeskID, _Event.GetULongAttr("ID", 0), 
				Mathf.Max(_Event.GetIntAttr("TIMEOUT", 0), (int)0)/1000f,
				Cell.IntToType(_Event.GetIntAttr("NUMBER")), _Event.GetIntAttr("MAGIC", 0), 
				(BallType)_Event.GetIntAttr("BALL", 0), _Event.GetIntAttr("DIRECTION", 0),
				_Event.GetFloatAttr("TIMEOUT_MIN", 0), _Event.GetFloatAttr("TIMEOUT_MAX", 0), 
				PlayerInfo.ParseAll(_Event.SelectElements("PLAYERS/PLAYER"), GameID.ROULETTE),
				NetUtils.ParseAllBets(_Event.SelectElements("BETS/BET"), GameID.ROULETTE));
		}
	}
}
