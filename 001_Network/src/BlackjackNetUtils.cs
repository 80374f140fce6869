/*
 * Turns one server table-event XML node into a deferred action that enqueues the matching
 * event-args object. Parsing happens immediately in Parse; only the enqueue onto EventBuffer waits
 * until the caller invokes the returned delegate. Unknown event types produce null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class BlackjackNetUtils
{
    static Dictionary<string, int> types;

	/// <summary>
	/// The TYPE attribute picks the event; ID is passed to every args object as its last
	/// constructor argument.
	/// </summary>
	public static Action Parse(ulong _TableID, XElement _Node)
	{
		string type = _Node.GetStrAttr("TYPE");
		ulong pid = _Node.GetULongAttr("ID");

		// Matching is case-insensitive because the type is lowercased before the switch.
		switch (type.ToLowerInvariant())
		{
			case "join":
				{
					PlayerInfo player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BLACKJACK);

					BlackjackPlayerJoinEventArgs args = new BlackjackPlayerJoinEventArgs(_TableID, player, pid);
					// The closure captures the already built args, so invoking it later enqueues
					// the same object.
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "leave":
				{
					PlayerInfo player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BLACKJACK);

					// Leave and standup build the same args type; the boolean is true for leave
					// and false for standup.
					BlackjackPlayerLeaveEventArgs args = new BlackjackPlayerLeaveEventArgs(_TableID, player.ID, true, pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "standup":
				{
					PlayerInfo player = PlayerInfo.Parse(_Node.SelectSingleElement("PLAYER"), GameID.BLACKJACK);

					BlackjackPlayerLeaveEventArgs args = new BlackjackPlayerLeaveEventArgs(_TableID, player.ID, false, pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "deal":
				{
					BlackjackStateDealEventArgs args = new BlackjackStateDealEventArgs(
						_TableID,
						_Node.GetLongAttr("DEAL_ID"),
						CardInfo.ParseAll(_Node.SelectElements("DEALER/HAND/CARDS/CARD")),
						PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK),
						pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "insurance":
				{
					BlackjackStateInsureEventArgs args = new BlackjackStateInsureEventArgs(
						_TableID,
						_Node.GetLongAttr("DEAL_ID"),
						PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK),
						_Node.GetLongAttr("TIMEOUT") / 1000f,
						_Node.GetLongAttr("COUNTDOWN") / 1000f, pid);
					return delegate { EventBuffer.Enqueue(args); };

				}
			case "check_insurance":
				{
					// The dealer-blackjack flag is true for both the BJ and BJ_ROYAL hand states.
					BlackjackHandState handState = Network.NetUtils.ParseHandState(_Node.SelectSingleElement("DEALER/HAND"));
					BlackjackStateCheckEventArgs args = new BlackjackStateCheckEventArgs(
						_TableID,
						_Node.GetLongAttr("DEAL_ID"),
						handState == BlackjackHandState.BJ || handState == BlackjackHandState.BJ_ROYAL,
						PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK),
						CardInfo.ParseAll(_Node.SelectElements("DEALER/HAND/CARDS/CARD")), pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "idle":
				{
					BlackjackStateIdleEventArgs args = new BlackjackStateIdleEventArgs(_TableID, pid, _Node.GetLongAttr("DEAL_ID"));
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "results":
				{
					BlackjackStateResultEventArgs args = new BlackjackStateResultEventArgs(
						_TableID,
						_Node.GetLongAttr("DEAL_ID"),
						new BlackjackHandInfo(_Node.SelectSingleElement("DEALER/HAND")),
						PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK),
						pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "bets":
				{
					BlackjackStateBetsEventArgs args = new BlackjackStateBetsEventArgs(_TableID, 
						_Node.GetLongAttr("DEAL_ID"), 
						_Node.GetBoolAttr("RESHUFFLE"), 
						PlayerInfo.ParseAll(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK),
						_Node.GetLongAttr("TIMEOUT")/1000f,
						_Node.GetLongAttr("COUNTDOWN")/1000f, pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "bet":
				{
					// PLACE_ID is one-based on the wire and becomes zero-based by subtracting 1,
					// as in the other per-place events.
					BlackjackPlayerBetEventArgs args = new BlackjackPlayerBetEventArgs(_TableID, 
						_Node.GetLongAttr("DEAL_ID"),
						_Node.GetIntAttr("PLACE_ID") - 1,
						_Node.GetULongAttr("PLAYER_ID"),
						_Node.GetIntAttr("HAND_ID"),
						_Node.GetDoubleAttr("AMOUNT"),
						_Node.GetDoubleAttr("D_AMOUNT"),
						_Node.GetBoolAttr("CONFIRMED"), pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "insure":
				{
					BlackjackPlayerInsureEventArgs args = new BlackjackPlayerInsureEventArgs(_TableID, 
						_Node.GetIntAttr("PLACE_ID") - 1, 
						_Node.GetULongAttr("PLAYER_ID"), 
						_Node.GetDoubleAttr("INSURANCE"), 
						_Node.GetDoubleAttr("D_AMOUNT"), pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "decisions":
				{
					BlackjackPlayerDecisionEventArgs args = new BlackjackPlayerDecisionEventArgs(_TableID, 
						_Node.GetIntAttr("PLACE_ID") - 1, 
						_Node.GetULongAttr("PLAYER_ID"), 
						_Node.GetDoubleAttr("D_AMOUNT"), 
						_Node.GetLongAttr("TIMEOUT") / 1000f, 
						_Node.GetLongAttr("COUNTDOWN") / 1000f, 
						_Node.GetLongAttr("DEAL_ID"),
						new BlackjackHandInfo(_Node.SelectSingleElement("HAND")), pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "hit":
				{
					BlackjackPlayerHitEventArgs args = new BlackjackPlayerHitEventArgs(_TableID, 
						_Node.GetULongAttr("PLAYER_ID"),
						_Node.GetIntAttr("PLACE_ID") - 1,
						new BlackjackHandInfo(_Node.SelectSingleElement("HAND")),
						CardInfo.Parse(_Node.SelectSingleElement("CARD")), pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "split":
				{
					BlackjackPlayerSplitEventArgs args = new BlackjackPlayerSplitEventArgs(_TableID,
						_Node.GetIntAttr("PLACE_ID") - 1,
						_Node.GetULongAttr("PLAYER_ID"),
						_Node.GetIntAttr("HAND_ID"),
						_Node.GetDoubleAttr("D_AMOUNT"),
						Network.NetUtils.ParseHands(_Node.SelectElements("HAND")), pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "stand":
				{
					BlackjackPlayerStandEventArgs args = new BlackjackPlayerStandEventArgs(_TableID,
						_Node.GetIntAttr("PLACE_ID") - 1,
						_Node.GetULongAttr("PLAYER_ID"),
						new BlackjackHandInfo(_Node.SelectSingleElement("HAND")), pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
			case "doubledown":
				{
					BlackjackPlayerDoubleEventArgs args = new BlackjackPlayerDoubleEventArgs(_TableID,
						_Node.GetIntAttr("PLACE_ID") - 1,
						_Node.GetULongAttr("PLAYER_ID"),
						new BlackjackHandInfo(_Node.SelectSingleElement("HAND")),
						CardInfo.Parse(_Node.SelectSingleElement("CARD")),
						_Node.GetDoubleAttr("D_AMOUNT"), pid);
					return delegate { EventBuffer.Enqueue(args); };
				}
		}
		// Any type not listed returns null, so callers must check before invoking.
		return null;
	}
}
