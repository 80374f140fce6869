/*
 * Declares the program's shared vocabulary: plain enums for table, UI, platform and graphics
 * settings, bit-flag enums, two small data structs, and delegate types for events. Flag enums are
 * combined with | and tested with &. Every delegate except ReturnedFromBackgroundEventHandler
 * takes one argument and returns void. PlayNowFailedEventHandler's argument is a plain EventArgs.
 * Nothing here holds state or runs code, so each value means only what the code that switches on
 * it or casts it makes it mean.
 */
using UnityEngine;
using System;

[System.FlagsAttribute]
public enum NotificationStyle {
	None,
	/// <summary>
	/// Icon gets the implicit value 1 after None = 0, so it is a real bit, and Icon | Content |
	/// Control is 7.
	/// </summary>
	Icon,
	Content = 1 << 1,
	Control = 1 << 2
}

public delegate void OfferCompleteEventHandler(OfferCompleteEventArgs _Args);
public delegate void PlayNowEventHandler(PlayNowEventArgs _Args);
public delegate void PlayNowFailedEventHandler(EventArgs _Args);
public delegate void PlayNowTournamentEventHandler(PlayNowTournamentEventArgs _Args);
public delegate void PlayerBetsEventHandler(PlayerBetsEventArgs _Args);
public delegate void PlayerCardsEventHandler(CardsCombinationEventArgs _Args);
public delegate void PlayerConfirmedEventHandler(PlayerConfirmedEventArgs _Args);
public delegate void PlayerEnterGameEventHandler(PlayerEnterGameEventArgs _Args);
public delegate void PlayerHelpEventHandler(PlayerHelpEventArgs _Args);
public delegate void PlayerJoinEventHanlder(PlayerJoinEventArgs _Args);
public delegate void PlayerLeaveEventHanlder(PlayerLeaveEventArgs _Args);
public delegate void PlayerLeaveGameEventHandler(PlayerLeaveGameEventArgs _Args);
public delegate void PlayerReturnedEventHandler(PlayerReturnedEventArgs _Args);
public delegate void PlayerSitOutHandler(PlayerSitOutEventArgs _Args);
public delegate void PlayerStakeEventHandler(PlayerStakeEventArgs _Args);
public delegate void PlayerStakePrivateEventHandler(PlayerStakeEventArgsPrivate _Args);

public enum PlayerType
{
	Manual,
	AI,
	Host,
	Tutorial
}

public enum PlayerViewOrientation {
	Left,
	Right
}

public enum PokerDeskSelectionType {
	Inserts,
	Simple,
	Difficulty
}

public enum PokerPlayerPhase {

	None,
	BeforeFirstGame,
	NotInGame,
	StandBy,
	DoingStake,
	Sitout
}
public delegate void PokerPlayerPhaseChangedEventHandler(PlayerPhaseChangedEventArgs _Args);
public enum PokerSpeedType
{
	NORMAL,
	FAST
}
/// <summary>
/// PokerStage has no preflop member, so its ordinals sit one below RoundPhase's. For example,
/// PokerStage.Flop is 0 while RoundPhase.Flop is 1, so an int cast between the two shifts the stage
/// by one.
/// </summary>
public enum PokerStage { Flop, Turn, River }
public delegate void PokerStageEventHandler(PokerStageEventArgs _Args);
public enum PokerTableAccess {
	Public,
	Private
}
public enum PokerTableDifficulty {
	Easy,
	Normal,
	Hard
}
public enum PokerTableSeats {
	Any,
	Five,
	Nine
}
public enum PokerTableSpeed {
	Any,
	Normal,
	Fast
}
public enum PokerTableVIP {
	DoNotShowVIP,
	OnlyVIP,
	All
}
public enum PokerTournamentDeskType : int
{
	Regular = 0,
	Private = 1,
	Sitngo = 2,
	ShootoutRound1 = 3,
	ShootoutRound2 = 4,
	ShootoutRound3 = 5,
	/// <summary>
	/// Values jump from 5 to 9. Casting 6, 7 or 8 gives an unnamed value that Enum.IsDefined
	/// rejects and ToString prints as a bare number.
	/// </summary>
	NewbieWithBots = 9,
}
public struct PopupButton
{
	public string Caption;
	/// <summary>
	/// A default PopupButton has a null Action, and calling it directly then throws
	/// NullReferenceException.
	/// </summary>
	public System.Action Action;
}
public enum PopupButtonType { MESSAGE, QUEST, COLLECTION, FRIENDS }
public delegate void ProfileUpdateEventHandler(ProfileUpdateEventsArgs _Args);
public struct PropertyGroupInfo
{
	public string ID;
	public string Name;
	
	public int Count;
	/// <summary>
	/// Nothing here ties Count to Max, and a default instance has both at 0.
	/// </summary>
	public int Max;
	
	public ShopItem TopItem;
}
public delegate void PurchaseFailedEventHandler(PurchaseEventArgs _Args);
public delegate void PurchaseSuccessEventHandler(PurchaseEventArgs _Args);
public enum PushTokenType
{
	Unknown,
	None,
	Request,
	Exist
}
public enum PushType
{
	/// <summary>
	/// Numbering starts at 1, so default(PushType), which is 0, matches no member.
	/// </summary>
	DailyBonus = 1,
	Gifts = 2,
	Friends = 3,
	Invites = 4,
	Messages = 5,
}
public delegate void QuestUpdatedEventHandler(QuestUpdatedEventArgs _Args);
public delegate void RaiseEventHandler(RaiseEventArgs _Args);
public delegate void ReconnectEventHandler(ReconnectEventArgs _Args);

public enum RegionSettingsType {
	Default,
	Japan
}

public delegate void ReturnedFromBackgroundEventHandler();
public enum RouletteType
{
	French,
	American,
	European
}
public enum RoundPhase {
	Preflop, Flop, Turn, River
}
public enum ServerEventType
{
	None,
	Friends,
	Achievements,
	Chips,
	Gifts,
	Other,
	AllEvents,
	NotLoggable,
	Message,
	Tournaments
}
public delegate void ServerMessageEventHandler(ServerMessageEventArgs _Args);

public enum ShaderLevelType
{
	/// <summary>
	/// UNKNOWN is int.MaxValue, so in numeric comparisons it ranks above HIGH (250). Also,
	/// default(ShaderLevelType), which is 0, matches no named member.
	/// </summary>
	UNKNOWN = int.MaxValue,
	LOW = 150,
	HIGH = 250,
}
public enum ShadowLevelType
{
	/// <summary>
	/// UNKNOWN is 0, so an unassigned ShadowLevelType field reads as UNKNOWN.
	/// </summary>
	UNKNOWN,
	NO_SHADOW,
	HARD_SHADOWS,
	SOFT_SHADOWS_4,
	SOFT_SHADOWS_8,
	SOFT_SHADOWS_12
}
public enum ShopClassType
{
	None,
	Property,
	Gift
}
public enum SliderLayout
{
	Horizontal,
	Vertical
}
public delegate void SmallBlindEventHandler(SmallBlindEventArgs _Args);
public delegate void SmallBlindPrivateEventHandler(SmallBlindEventArgsPrivate _Args);
public delegate void StatsUpdatedEventHandler(StatsUpdatedEventArgs _Args);
public enum SupportQuestionType { Frequently, WithDescription, SendbuttonOnly }
public enum SupportType { Finance, Technical, Profile, Complain }
public delegate void TimeOutEventHandler(TimeOutEventArgs _Args);
public delegate void TournamentWinEventHandler(TournamentWinEventArgs _Args);

public enum TranscationReason
{
	PURCHASE, PURCHASE_BONUS, CASINO_BONUS
}
public enum UIContentStyle
{
	Modal,
	Log
}
public enum UIEventDirection
{
	None,
	Up,
	Down,
	Left,
	Right
}
public enum UIEventSource
{
    Mouse, Keyboard, Touch, Gamepad
}
[System.FlagsAttribute]
public enum UIEventType
{
	/// <summary>
	/// Used is 0, so HasFlag(Used) is true for every value and (x &amp; Used) is always 0. It can
	/// only be detected with ==.
	/// </summary>
	Used = 0,
	TouchDown = 1,
	TouchUp = 2,
	TouchMove = 4,
	Input = 8,
	TwoFingerTap = 16,
	TwoFingerSwipe = 32,
	Scroll = 64,
	Check = 128,
	InputHold = 256,
	Axis = 512,
	/// <summary>
	/// All is 895, the sum of every bit from TouchDown to Axis except Check (128). Invalid, 4095,
	/// sets bits 0 through 11, two bits beyond Axis.
	/// </summary>
	All = 895,
	Invalid = 4095
}
[System.FlagsAttribute]
public enum UIHoverMask
{
	None,
	Color = 1,
	Alpha = 2,
	/// <summary>
	/// All equals Color | Alpha.
	/// </summary>
	All = 3
}
public enum UIHoverOrder
{
	BELOW_LABEL, BETWEEN_CONTENT, ABOVE_LABEL
}
public enum UIHoverParameter
{
	ZERO,
	ONE,
	PHASE,
	ONE_MINUS_PHASE,
	PHASE_DOUBLE,
	ONE_MINUS_PHASE_DOUBLE,
	HALF_PHASE,
	ONE_MINUS_HALF_PHASE
}
public enum UIKeyboardType
{
	Email, Password, Message, Text
}

public enum UIOptimizeStrategy
{
	Follow,
	Parallel
}
public enum UIPriority
{
	/// <summary>
	/// Only the numeric order between entries matters. The gaps leave integers free between
	/// neighbours, and Infinity at int.MaxValue is the highest possible value.
	/// </summary>
	Normal = 0,
	Chat = 700,
	MultiviewLockButton = 750,
	Replay = 800,
	MenuPanel = 850,
	MenuBar = 900,
	Notifications = 950,
	Dialog = 1000,
	Popup = 1500,
	MultiviewTutorial = 5000,
	Processing = 10000,
	Splash = 20000,
	Screenshot = 30000,
	BatteryWarning = 40000,
	Infinity = int.MaxValue
}
public enum UIReflectType
{
	None,
	Horizontal,
	Vertical
}
public enum UIScaleFactor
{
	isHX = 0,
	is1X = 1,
	is2X = 2
}
public enum UIScaleMode
{
	StretchToFill,
	ScaleToFit,
	PixelPerfect,
	RepeatedTile,
	MirroredTile,
	ScaleToFill,
	ScaleToFillCrop
}
public enum UIShaderType
{
	Blend, Opaque, Font
}
public enum UIStyleStateType
{
	Normal,
	Hover,
	Active,
	Focused,
	Disabled
}
[System.FlagsAttribute]
public enum UISuffix : byte
{
	None = 0,
	HD = 1,
	Retina = 2,
	VIP = 4
}
public enum UITextEffect
{
  None,
  Shadow
}
public enum VerticalAlignment {
	Up,
	Center,
	Down
}
public enum WebImageScale
{
	NONE,
	HALF,
	NORMAL,
	DOUBLE
}
public enum WebPlatform
{
	NONE,
	FACEBOOK,
	SITE,
	VK,
	YAHOO
}

public delegate void WeeklyTournamentFinishedEventHandler(WeeklyTournamentFinishedEventArgs _Args);
public delegate void WeeklyTournamentInviteEventHandler(WeeklyTournamentInviteEventArgs _Args);
public delegate void WeeklyTournamentLostRankEventHandler(WeeklyTournamentLostRankEventArgs _Args);
public delegate void WeeklyTournamentStartedEventHandler(WeeklyTournamentStartedEventArgs _Args);


public enum WheelSpeed
{
	/// <summary>
	/// Explicit values pin FAST to 0, the default.
	/// </summary>
	FAST = 0,
	SLOW = 1
}
