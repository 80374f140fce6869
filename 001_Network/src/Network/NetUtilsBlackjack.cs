using System.Collections.Generic;
using System.Xml.Linq;

namespace Network
{
	/// <summary>
	/// The blackjack part of NetUtils: hands and hand states as the server sends them.
	/// </summary>
	public static partial class NetUtils
	{
		#region Blackjack

		/// <summary>
		/// Reads HAND nodes (as in PLAYER/HANDS/HAND or the HAND children of a split event) into hand
		/// infos, in the order given. No nodes give an empty array, never null.
		/// </summary>
		public static BlackjackHandInfo[] ParseHands(IEnumerable<XElement> _Hands)
		{
			List<BlackjackHandInfo> hands = new List<BlackjackHandInfo>();
			if (_Hands != null)
			{
				foreach (XElement hand in _Hands)
				{
					if (hand != null)
					{
						hands.Add(new BlackjackHandInfo(hand));
					}
				}
			}
			return hands.ToArray();
		}

		/// <summary>
		/// Reads the STATE attribute of a HAND node: playing, deal, draw, bust, win, lose, bj, sevens,
		/// bj_royal (any case; the enum's numeric value is taken too). A missing node or attribute is
		/// PLAYING, the state of a hand still in play.
		/// </summary>
		public static BlackjackHandState ParseHandState(XElement _Hand)
		{
			if (_Hand == null)
			{
				return BlackjackHandState.PLAYING;
			}
			XAttribute attr = _Hand.Attribute("STATE");
			if (attr == null || string.IsNullOrEmpty(attr.Value))
			{
				return BlackjackHandState.PLAYING;
			}
			return ParseHandState(attr.Value);
		}

		/// <summary>
		/// The text form of a hand state, as ParseHandState(XElement) reads it; unknown text is PLAYING.
		/// </summary>
		public static BlackjackHandState ParseHandState(string _State)
		{
			switch (_State.Trim().ToUpperInvariant())
			{
				case "NONE":     return BlackjackHandState.NONE;
				case "PLAYING":  return BlackjackHandState.PLAYING;
				case "DEAL":     return BlackjackHandState.DEAL;
				case "DRAW":
				case "PUSH":     return BlackjackHandState.DRAW;
				case "BUST":     return BlackjackHandState.BUST;
				case "WIN":      return BlackjackHandState.WIN;
				case "LOSE":     return BlackjackHandState.LOSE;
				case "BJ":
				case "BLACKJACK": return BlackjackHandState.BJ;
				case "SEVENS":
				case "777":      return BlackjackHandState.SEVENS;
				case "BJ_ROYAL": return BlackjackHandState.BJ_ROYAL;
			}
			int number;
			if (int.TryParse(_State, out number) && System.Enum.IsDefined(typeof(BlackjackHandState), number))
			{
				return (BlackjackHandState)number;
			}
			return BlackjackHandState.PLAYING;
		}

		#endregion
	}
}
