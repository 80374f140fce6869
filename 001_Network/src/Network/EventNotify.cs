using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network
{
	/// <summary>
	/// Parses the notifications the server pushes: one command element C under /R/P whose N names
	/// the event. Table events carry the table in C@DESK (and may carry the server's event ID in
	/// C@ID); their data sits in the M element, e.g.
	/// <code>&lt;R&gt;&lt;P&gt;&lt;C N="TIMEOUT" DESK="42" ID="901"&gt;&lt;M WHO="3" TIME="15"/&gt;&lt;/C&gt;&lt;/P&gt;&lt;/R&gt;</code>
	/// Table events go to EventBuffer (kept only while the table is listened to; the table plays
	/// them); the other notifications are raised at once. Names are matched in any case. Places
	/// count from 0, amounts are chips, times are seconds unless said otherwise.
	///
	/// Poker table events (C@DESK):
	/// | N              | args                         | M attributes / children                                  |
	/// |----------------|------------------------------|----------------------------------------------------------|
	/// | GAMESTART      | GameStartedEventArgs         | -                                                        |
	/// | NEWHAND        | NewHandEventArgs             | DEALER (place); optional C/STATE in the OBSERVE format   |
	/// | SBLIND         | SmallBlindEventArgs          | WHO NICK STATUS TIME AMOUNT T_S_AMOUNT D_AMOUNT (1)      |
	/// | BBLIND         | BigBlindEventArgs            | as SBLIND                                                |
	/// | ANTE           | AnteEventArgs                | as SBLIND                                                |
	/// | STAKE          | PlayerStakeEventArgs         | as SBLIND                                                |
	/// | CALL           | CallEventArgs                | as SBLIND                                                |
	/// | RAISE          | RaiseEventArgs               | as SBLIND                                                |
	/// | BET            | BetEventArgs                 | as SBLIND                                                |
	/// | CHECK          | CheckEventArgs               | as SBLIND                                                |
	/// | FOLD           | FoldEventArgs                | as SBLIND                                                |
	/// | TIMEOUT        | TimeOutEventArgs             | WHO TIME                                                 |
	/// | AMOUNT         | AmountChangedEventArgs       | WHO AMOUNT                                               |
	/// | CARDS          | CardsReadyEventArgs          | PLACES (places dealt to, "0,2,5")                        |
	/// | FLOP/TURN/RIVER| PokerStageEventArgs          | POT; CARD* (all board cards: SUITE VALUE)                |
	/// | ENTER          | PlayerEnterGameEventArgs     | PLAYER (as PokerPlayerInfo reads it: ID NICK D_PLACE ...)|
	/// | LEAVE          | PlayerLeaveGameEventArgs     | WHO NICK                                                 |
	/// | SITOUT         | PlayerSitOutEventArgs        | WHO TIME                                                 |
	/// | RETURN         | PlayerReturnedEventArgs      | WHO                                                      |
	/// | COLLECTPOT     | CollectPotEventArgs          | STAKE* (PLACE VALUE)                                     |
	/// | GAMEEND        | GameEndedEventArgs           | AMOUNT (pot); WINNER* (read by PokerWinner)              |
	/// | PLAYERCARDS    | CardsCombinationEventArgs    | COMBINATION (CardCombination number); CARD*              |
	/// | SUSPEND        | GameSuspendedEventArgs       | -                                                        |
	/// | COLLECTION     | CollectionUpdatedEventArgs   | CARD*                                                    |
	/// | ANTE_PRIVATE   | AnteEventArgsPrivate         | - (sent only to the player who must post)                |
	/// | SBLIND_PRIVATE | SmallBlindEventArgsPrivate   | -                                                        |
	/// | BBLIND_PRIVATE | BigBlindEventArgsPrivate     | -                                                        |
	/// | CARDS_PRIVATE  | CardsReadyEventArgsPrivate   | CARD* (this player's pocket cards)                       |
	/// | STAKE_PRIVATE  | PlayerStakeEventArgsPrivate  | CHECK (0/1) CALL RAISE BET MAX                           |
	/// (1) WHO place, STATUS 1 the action begins / 2 it ends, TIME seconds to act, AMOUNT last bet,
	///     T_S_AMOUNT the seat's stake this hand, D_AMOUNT the money left.
	///
	/// Roulette and blackjack table events (C@DESK): C N="ROULETTE" or N="BLACKJACK" holds one or
	/// more EVENT elements, each with TYPE and ID (the event ID):
	/// | N         | EVENT@TYPE | args                                   | EVENT attributes / children          |
	/// |-----------|------------|----------------------------------------|--------------------------------------|
	/// | ROULETTE  | spin       | GameActionSpinEventArgs                | as RouletteNetUtils.ParseSpinEvent: TIMEOUT (ms) NUMBER MAGIC BALL DIRECTION TIMEOUT_MIN TIMEOUT_MAX; PLAYERS/PLAYER*, BETS/BET* |
	/// | ROULETTE  | join       | PlayerJoinEventArgs                    | PLAYER (as PlayerInfo reads it)      |
	/// | ROULETTE  | leave      | PlayerLeaveEventArgs                   | PLAYER_ID                            |
	/// | ROULETTE  | bets       | PlayerBetsEventArgs                    | BETS/BET* (as NetUtils.ParseAllBets) |
	/// | ROULETTE  | confirm    | PlayerConfirmedEventArgs               | PLAYER_ID                            |
	/// | BLACKJACK | join, leave, standup, deal, insurance, check_insurance, idle, results, bets, bet, insure, decisions, hit, split, stand, doubledown | Blackjack*EventArgs | as BlackjackNetUtils.Parse reads them |
	///
	/// Other notifications (no DESK), raised at once:
	/// | N                  | args                             | M attributes / children              |
	/// |--------------------|----------------------------------|--------------------------------------|
	/// | PLAYNOW            | PlayNowEventArgs                 | DESK (as TableInfo.Parse reads it)   |
	/// | PLAYNOW_TOURNAMENT | PlayNowTournamentEventArgs       | DESK                                 |
	/// | PLAYNOW_FAILED     | EventArgs.Empty (PlayNowFailed)  | -                                    |
	/// | RECONNECT          | ReconnectEventArgs               | SERVER_ID                            |
	/// | BALANCE            | BalanceUpdateEventsArgs          | AMOUNT FREEAMOUNT                    |
	/// | PROFILE            | ProfileUpdateEventsArgs          | PLAYER (as PlayerInfo reads it)      |
	/// | STATS              | StatsUpdatedEventArgs            | GAMESTATS/STAT*                      |
	/// | LEVEL              | LevelEarnedEventArgs             | ID (player) LEVEL                    |
	/// | ACHIEVEMENT        | AchievementGotEventArgs          | ACHIEVEMENT (ID LEVEL ACHIEVED CLAIMED) |
	/// | FRIEND_STATUS      | FriendStatusChangedEventArgs     | ID ONLINE (0/1) GID                  |
	/// | COLLECTION_STATE   | CollectionStateUpdatedEventArgs  | INSTANT (0/1)                        |
	/// The table chat, C N="CHAT" DESK="..", is raised at once too (ChatMessageEventArgs: M WHO NICK TEXT).
	/// User events (EVENT elements) are EventServer's.
	/// </summary>
	public class EventNotify : NetEvent
	{
		public const string COMMAND_PATH = "/R/P/C";

		public override System.Action ParseEvent(long _Tick, XContainer _Packet)
		{
			if (IsReply(_Packet))
			{
				return null;
			}
			XElement command = _Packet.SelectSingleElement(COMMAND_PATH);
			string name = command.GetStrAttr("N");
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			name = name.Trim().ToUpperInvariant();
			try
			{
				ulong tableID = command.GetULongAttr("DESK", 0UL);
				switch (name)
				{
					case "ROULETTE":
						return ParseRoulette(tableID, command);
					case "BLACKJACK":
						return ParseBlackjack(tableID, command);
					case "CHAT":
						return new ChatMessageEventArgs(_Packet).Invoke;
				}

				PokerEventArgs poker = ParsePoker(name, _Packet);
				if (poker != null)
				{
					// The arrival time, in UTC like the constructor's default.
					poker.Timestamp = new DateTime(_Tick).ToUniversalTime();
					return delegate { EventBuffer.Enqueue(poker); };
				}

				return ParseOther(name, _Packet);
			}
			catch (Exception e)
			{
				Print.LogError("[EventNotify] Can't parse event " + name + ": " + _Packet);
				Print.LogException(e);
				return null;
			}
		}

		/// <summary>
		/// Null when N is no poker table event.
		/// </summary>
		private static PokerEventArgs ParsePoker(string _Name, XContainer _Packet)
		{
			switch (_Name)
			{
				case "GAMESTART":		return new GameStartedEventArgs(_Packet);
				case "NEWHAND":			return new NewHandEventArgs(_Packet);
				case "SBLIND":			return new SmallBlindEventArgs(_Packet);
				case "BBLIND":			return new BigBlindEventArgs(_Packet);
				case "ANTE":			return new AnteEventArgs(_Packet);
				case "STAKE":			return new PlayerStakeEventArgs(_Packet);
				case "CALL":			return new CallEventArgs(_Packet);
				case "RAISE":			return new RaiseEventArgs(_Packet);
				case "BET":				return new BetEventArgs(_Packet);
				case "CHECK":			return new CheckEventArgs(_Packet);
				case "FOLD":			return new FoldEventArgs(_Packet);
				case "TIMEOUT":			return new TimeOutEventArgs(_Packet);
				case "AMOUNT":			return new AmountChangedEventArgs(_Packet);
				case "CARDS":			return new CardsReadyEventArgs(_Packet);
				case "FLOP":			return new PokerStageEventArgs(_Packet, PokerStage.Flop);
				case "TURN":			return new PokerStageEventArgs(_Packet, PokerStage.Turn);
				case "RIVER":			return new PokerStageEventArgs(_Packet, PokerStage.River);
				case "ENTER":			return new PlayerEnterGameEventArgs(_Packet);
				case "LEAVE":			return new PlayerLeaveGameEventArgs(_Packet);
				case "SITOUT":			return new PlayerSitOutEventArgs(_Packet);
				case "RETURN":			return new PlayerReturnedEventArgs(_Packet);
				case "COLLECTPOT":		return new CollectPotEventArgs(_Packet);
				case "GAMEEND":			return new GameEndedEventArgs(_Packet);
				case "PLAYERCARDS":		return new CardsCombinationEventArgs(_Packet);
				case "SUSPEND":			return new GameSuspendedEventArgs(_Packet);
				case "COLLECTION":		return new CollectionUpdatedEventArgs(_Packet);
				case "ANTE_PRIVATE":	return new AnteEventArgsPrivate(_Packet);
				case "SBLIND_PRIVATE":	return new SmallBlindEventArgsPrivate(_Packet);
				case "BBLIND_PRIVATE":	return new BigBlindEventArgsPrivate(_Packet);
				case "CARDS_PRIVATE":	return new CardsReadyEventArgsPrivate(_Packet);
				case "STAKE_PRIVATE":	return new PlayerStakeEventArgsPrivate(_Packet);
			}
			return null;
		}

		/// <summary>
		/// Null when N is unknown.
		/// </summary>
		private static System.Action ParseOther(string _Name, XContainer _Packet)
		{
			switch (_Name)
			{
				case "PLAYNOW":				return new PlayNowEventArgs(_Packet).Invoke;
				case "PLAYNOW_TOURNAMENT":	return new PlayNowTournamentEventArgs(_Packet).Invoke;
				case "PLAYNOW_FAILED":		return delegate { EventSink.InvokePlayNowFailed(EventArgs.Empty); };
				case "RECONNECT":			return new ReconnectEventArgs(_Packet).Invoke;
				case "BALANCE":				return new BalanceUpdateEventsArgs(_Packet).Invoke;
				case "PROFILE":				return new ProfileUpdateEventsArgs(_Packet).Invoke;
				case "STATS":				return new StatsUpdatedEventArgs(_Packet).Invoke;
				case "LEVEL":				return new LevelEarnedEventArgs(_Packet).Invoke;
				case "ACHIEVEMENT":			return new AchievementGotEventArgs(_Packet).Invoke;
				case "FRIEND_STATUS":		return new FriendStatusChangedEventArgs(_Packet).Invoke;
				case "COLLECTION_STATE":	return new CollectionStateUpdatedEventArgs(_Packet).Invoke;
			}
			return null;
		}

		private static System.Action ParseRoulette(ulong _TableID, XElement _Command)
		{
			List<System.Action> actions = new List<System.Action>();
			foreach (XElement node in _Command.SelectElements("EVENT"))
			{
				GameEventArgs args = null;
				switch (node.GetStrAttr("TYPE", string.Empty).ToLowerInvariant())
				{
					case "spin":
						args = RouletteNetUtils.ParseSpinEvent(_TableID, node);
						break;
					case "join":
						args = new PlayerJoinEventArgs(_TableID, PlayerInfo.Parse(node.SelectSingleElement("PLAYER"), GameID.ROULETTE));
						break;
					case "leave":
						args = new PlayerLeaveEventArgs(_TableID, node.GetULongAttr("PLAYER_ID", 0UL));
						break;
					case "bets":
						args = new PlayerBetsEventArgs(_TableID, NetUtils.ParseAllBets(node.SelectElements("BETS/BET"), GameID.ROULETTE));
						break;
					case "confirm":
						args = new PlayerConfirmedEventArgs(_TableID, node.GetULongAttr("PLAYER_ID", 0UL));
						break;
				}
				if (args != null)
				{
					args.Id = node.GetULongAttr("ID", 0UL);
					actions.Add(delegate { EventBuffer.Enqueue(args); });
				}
			}
			return Combine(actions);
		}

		private static System.Action ParseBlackjack(ulong _TableID, XElement _Command)
		{
			List<System.Action> actions = new List<System.Action>();
			foreach (XElement node in _Command.SelectElements("EVENT"))
			{
				actions.Add(BlackjackNetUtils.Parse(_TableID, node));
			}
			return Combine(actions);
		}
	}
}
