//------------------------------------------------------------------------
public enum AccessLevel
{
    /// <summary>
    /// Members without explicit values number from zero, so None is 0 and is the default value of
    /// an AccessLevel field.
    /// </summary>
    None,
    User,
    Moderator,
    Admin
}
//------------------------------------------------------------------------
public enum AccountStatus
{
    /// <summary>
    /// Implicit values 0, 1 and 2; Disconnect is the default.
    /// </summary>
    Disconnect,
    Processing,
    Logged
}
//------------------------------------------------------------------------
public enum AccountType
{
    /// <summary>
    /// Values are explicit and not contiguous: 2, 4, 6 to 10 and others have no member, so casting
    /// an arbitrary integer can yield an unnamed AccountType; Guest sits at 100 though it is
    /// declared before Tango at 11.
    /// </summary>
    Roulette = 0,
    Facebook = 1,
    Web = 5,
    Guest = 100,
    Tango = 11,
    Vk = 3,
    Odnoklassniki = 12,
    QQ = 20,
    PSN = 21,
    Yahoo = 30,
    Viber = 40
}
//------------------------------------------------------------------------
public enum ActionStatus
{
    /// <summary>
    /// Numbering starts at 1, so default(ActionStatus), which is 0, is not a named member.
    /// </summary>
    Started = 1,
    Ended = 2
}
//------------------------------------------------------------------------
public enum BallType
{
    B18,
    B21
}
//------------------------------------------------------------------------
public enum BlackjackDeferedAction
{
    /// <summary>
    /// Values are 0 and the distinct single bits 1, 2 and 4, so combining Split and Insurance
    /// bitwise gives 3, which has no name of its own; no Flags attribute is declared.
    /// </summary>
    None = 0,
    Split = 1,
    Insurance = 2,
    Repeat = 4
}
//------------------------------------------------------------------------
public enum BlackjackHandState
{
    NONE,
    PLAYING,
    DEAL,
    DRAW,
    BUST,
    WIN,
    LOSE,
    BJ,
    SEVENS,
    BJ_ROYAL
}
//------------------------------------------------------------------------
public enum BlackjackPlayerAction : long
{
    /// <summary>
    /// Underlying type is long. Each non-zero member is one bit; 128 is skipped, so Waiting (256)
    /// is bit 8 while Insurance (64) is bit 6.
    /// </summary>
    None = 0,
    Bet = 1,
    Surrender = 2,
    Stand = 4,
    Hit = 8,
    Double = 16,
    Split = 32,
    Insurance = 64,
    Waiting = 256
}
//------------------------------------------------------------------------
public enum BlackjackScreenMode
{
    LeftChat,
    RightChat,
    CenterChat,
    CenterChatReflect,
    DownChat,
    OpenChat
}
//------------------------------------------------------------------------
public enum CardCombination
{
    /// <summary>
    /// Value 1 is unused. The numbers run opposite to hand strength in standard poker: RoyalFlush
    /// at 2 is the smallest and HighCard at 11 the largest, so a lower number means a stronger
    /// combination.
    /// </summary>
    None = 0,
    RoyalFlush = 2,
    StraightFlush = 3,
    FourOfKind = 4,
    FullHouse = 5,
    Flush = 6,
    Straight = 7,
    ThreeOfKind = 8,
    TwoPairs = 9,
    Pair = 10,
    HighCard = 11
}
//------------------------------------------------------------------------
public enum CardSuite
{
    /// <summary>
    /// Starts at 1; 0 is not a named suit.
    /// </summary>
    Clubs = 1,
    Spades = 2,
    Hearts = 3,
    Diamonds = 4
}
//------------------------------------------------------------------------
public enum CardSuiteGroupType
{
    All,
    Red,
    Black,
    Spades,
    Clubs,
    Hearts,
    Diamonds
}
//------------------------------------------------------------------------
public enum CardValue
{
    /// <summary>
    /// Numbered by face value, with Ace at 14 so it orders above King at 13; One at 1 also exists
    /// as a separate member.
    /// </summary>
    One = 1,
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8,
    Nine = 9,
    Ten = 10,
    Jack = 11,
    Queen = 12,
    King = 13,
    Ace = 14
}
//------------------------------------------------------------------------
public enum CellColor
{
    Unknown,
    Black,
    Red,
    Green
}
//------------------------------------------------------------------------
public enum CellType
{
    /// <summary>
    /// Unknown takes 0, so each NumberN has the value N + 1: Number0 is 1, Number36 is 37, and
    /// Number00, declared last, is 38.
    /// </summary>
    Unknown,
    Number0,
    Number1,
    Number2,
    Number3,
    Number4,
    Number5,
    Number6,
    Number7,
    Number8,
    Number9,
    Number10,
    Number11,
    Number12,
    Number13,
    Number14,
    Number15,
    Number16,
    Number17,
    Number18,
    Number19,
    Number20,
    Number21,
    Number22,
    Number23,
    Number24,
    Number25,
    Number26,
    Number27,
    Number28,
    Number29,
    Number30,
    Number31,
    Number32,
    Number33,
    Number34,
    Number35,
    Number36,
    Number00
}
//------------------------------------------------------------------------
public enum CharHunkDirection
{
    LeftToRight,
    RightToLeft,
    Neutral,
    Weak,
    Paired
}
//------------------------------------------------------------------------
public enum ChipType
{
    /// <summary>
    /// Unknown is 0; IChipTray and IChipFrom take a ChipType, and IChipFrom.GetInputPos defaults it
    /// to Unknown.
    /// </summary>
    Unknown,
    Red,
    Green,
    Blue,
    Yellow,
    Purple
}
//------------------------------------------------------------------------
public enum CollectionState
{
    Collecting,
    Collected,
    Building,
    Built,
    Claimed
}
//------------------------------------------------------------------------
public enum CollectionType
{
    Invalid,
    Bronze,
    Silver,
    Gold
}
//------------------------------------------------------------------------
public enum DeferredAction
{
    None,
    Fold,
    CheckFold,
    Check,
    CallAny
}
//------------------------------------------------------------------------
public enum GameID : uint
{
    /// <summary>
    /// The underlying type is uint and INVALID is its maximum value, 4294967295, far from the real
    /// IDs 0 to 3 and 6; 4 and 5 have no member.
    /// </summary>
    INVALID = 4294967295u,
    /// <summary>
    /// Only the four members from POKER to BACCARAT carry a PreprocessorDefine attribute naming a
    /// symbol; CASINO and INVALID carry none.
    /// </summary>
    [PreprocessorDefine("POKER")]
    POKER = 0u,
    [PreprocessorDefine("ROULETTE")]
    ROULETTE = 1u,
    [PreprocessorDefine("BLACKJACK")]
    BLACKJACK = 2u,
    [PreprocessorDefine("BACCARAT")]
    BACCARAT = 3u,
    CASINO = 6u
}
//------------------------------------------------------------------------
public enum HorizontalAlignment
{
    Left,
    Center,
    Right
}
//------------------------------------------------------------------------
internal enum InputFieldType
{
    /// <summary>
    /// Declared internal, so it is visible only within its own assembly.
    /// </summary>
    TextField,
    YesNoQuestion,
    RateField
}
//------------------------------------------------------------------------
public enum MetricsEventType
{
    STORE_SUPPORTED,
    STORE_NOT_SUPPORTED,
    TIERS_NOT_SUPPORTED,
    TIERS_START_REQUEST,
    TIERS_REQUESTED,
    TIERS_RECEIVED,
    TIERS_RECV_ERROR,
    TIERS_VERIFY,
    TIERS_VERIFIED,
    TIERS_VERIFY_ERROR,
    CONNECTED,
    PRELOGIN,
    LOGIN,
    LOGIN_ERROR,
    DESKS_REQUEST,
    DESKS_LIST,
    DESKS_LIST_ERROR,
    BUY_ACTION,
    BUY_SUCCESS,
    BUY_ERROR,
    BUY_CANCEL,
    TRANS_VALIDATE_REQUEST,
    TRANS_VALIDATED,
    TRANS_VALIDATE_ERROR,
    EVENT_STORE_TRANSACTION,
    PLAYNOW_REQUEST,
    PLAYNOW_SUCCESS,
    PLAYNOW_TN_SUCCESS,
    PLAYNOW_TIMEOUT,
    PING,
    NETWORK_ERROR,
    CM_REQUEST,
    CM_RECEIVED,
    CM_ERROR,
    VIDEO_REQUESTED,
    VIDEO_REQUEST_SUCCESS,
    VIDEO_REQUEST_FAIL,
    VIDEO_PLAY_START,
    VIDEO_PLAY_FINISH,
    VIDEO_PLAY_FAILS
}
//------------------------------------------------------------------------
public enum MiniButtonType
{
    SignIn,
    Tutorial,
    Tournaments,
    Bonus,
    Store,
    Offerwall,
    Lottery,
    DailyBonus,
    Quests,
    MoreGames
}
//------------------------------------------------------------------------
public enum MultiviewSlot
{
    All,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    Nothing
}
