/*
 * Interfaces only, with no bodies: ball and wheel sampling, chip sound calls, chip layout, table
 * input, table and friend filters, social and platform services are reached through contracts that
 * other classes implement. Several overlap. IBallSampler and IWheelSampler both expose
 * CurrentTrack and TrackReverse. IFriendListProvider extends IFriendsInviter, so a friend-list
 * implementer must also provide every invite member. Asynchronous results come back as Promises
 * types rather than plain return values, while ITimeProvider hands out IEnumerator waits for
 * coroutines to yield on. None of these interfaces declares state of its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//------------------------------------------------------------------------
public interface IBallSampler
{
    TrackListStore.TrackDesc CurrentTrack { get; }
    bool TrackReverse { get; }
    Transform Axis { get; }
    void SetAudioState(Track.BallSoundType _State);
    void UpdateLoopVolume();
    void CheckAudioState(Vector3 _StartBallPos, Vector3 _CurPos, float _DelataTime, Track _Track);
    float WheelAngularVelocity { get; }
}
//------------------------------------------------------------------------
public interface IBjDj
{
    void BetSound(GameObject _Go, int _Count);
    void StackSound(int _ChipNum);
    void PutOneChipInTray(GameObject _Go);
    void ChipsInHandSound(GameObject _Go);
    void ChipsRestakeSound(GameObject _Go);
    void MoveChipsToDealerSound(GameObject _Go, bool _Insurance);
    void MoveChipsToPlayerSound(GameObject _Go, bool _Insurance);
    void MoveChipsSplitSound(GameObject _Go);
    void GetCardSound(GameObject _Go);
    void PutCardSound(GameObject _Go);
    void GetClosedCardSound(GameObject _Go);
    void OpenDealerCardSound(GameObject _Go);
    void SplitSound(GameObject _Go);
    void DealersAceSound(GameObject _Go);
    void DealerInsureSound(GameObject _Go);
    void CollectCardsSound(GameObject _Go);
    void DeckCardSound(GameObject _Go);
    void SimpleWinSound();
    void ChipsComeSound();
}
//------------------------------------------------------------------------
public interface IChipFrom
{
    /// <summary>
    /// _ChipType defaults to ChipType.Unknown; C# copies that default into each call site that
    /// omits it, so changing it here needs callers recompiled to take effect.
    /// </summary>
    Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown);
    Quaternion GetInputRot();
}
//------------------------------------------------------------------------
public interface IChipInfoProvider
{
    /// <summary>
    /// Costs are long throughout this interface; GetChipTypeByCost and GetChipCostByType convert in
    /// opposite directions between a cost and a ChipType.
    /// </summary>
    long[] ChipCategories();
    ChipType GetChipTypeByCost(long _Cost);
    long GetChipCostByType(ChipType _Type);
    float ChipWidth();
    int GetMaxChipNominalTextLength();
}
//------------------------------------------------------------------------
public interface IChipTray
{
    Vector3 GetNextPos();
    /// <summary>
    /// Two bools choose sequenced animation and refresh per call; RemoveChip takes only the player
    /// and type, so it has no such switches.
    /// </summary>
    void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation, bool _Refresh);
    void RemoveChip(PlayerBase _Player, ChipType _Type);
}
//------------------------------------------------------------------------
public interface IControl
{
    void Select(UIEvent _Event);
    void Drag(UIEvent _Event);
    void Swipe(Vector2 _StartPoint, Vector2 _EndPoint);
    void Process();
    /// <summary>
    /// _RepeatSelection defaults to true, so SelectChip(type) behaves as SelectChip(type, true).
    /// </summary>
    void SelectChip(ChipType _Type, bool _RepeatSelection = true);
    void ClearAllBets();
    void ClearLastBet();
    void RepeatAllBets();
    void EnlargeTable();
    void RepeatCells(List<CellType> _Cells);
    void DoSpin();
}
//------------------------------------------------------------------------
public interface IFriendListProvider : IFriendsInviter
{
    /// <summary>
    /// Returns a Promises.Deferred of the friend list, while InviteFriends returns a
    /// Promises.Promise; implementers must supply both because this interface extends
    /// IFriendsInviter.
    /// </summary>
    Promises.Deferred<List<SocialFriend>> GetFriends();
}
//------------------------------------------------------------------------
public interface IFriendsInviter
{
    /// <summary>
    /// _Friends defaults to null, so a caller may pass only the redeem string.
    /// </summary>
    Promises.Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null);
    UIStyle InviteFriendsIcon { get; }
    UIStyle InviteFriendsStyle { get; }
    string InviteFriendsLabel { get; }
    /// <summary>
    /// Nullable, so an implementer can return null to report no value, distinct from a limit of 0.
    /// </summary>
    int? InviteLimit { get; }
}
//------------------------------------------------------------------------
public interface IImage
{
    /// <summary>
    /// A parameterless System.Action event; subscribers attach with += and receive no arguments.
    /// </summary>
    event System.Action OnSpriteStateChanged;
    bool ImageIsValid { get; }
    bool SpriteOnScreen { get; set; }
    UIStyle ImageStyle { get; set; }
}
//------------------------------------------------------------------------
public interface ILoginInterfaceProvider
{
    string LoginLabel { get; }
    string LoginIcon { get; }
    UIStyle LoginButton { get; }
}
//------------------------------------------------------------------------
public interface IMutualPlayerPrefs
{
    /// <summary>
    /// Every value-typed member is nullable and every member is get-only, so a reader can tell an
    /// unset preference (null) from a stored zero and cannot write through this interface.
    /// </summary>
    int? BonusEarned { get; }
    string AuthToken { get; }
    string Login { get; }
    string Password { get; }
    float? Volume { get; }
    int? PokerTableSeats { get; }
    int? PokerTableSpeed { get; }
    int? PokerTableFull { get; }
    int? PokerTableDifficulty { get; }
    int? PokerDeskCategory { get; }
    int? PokerTableVIP { get; }
    int? LoginType { get; }
    string VRSpeechLanguage { get; }
    int? VREnabled { get; }
    int? EnableMultiview { get; }
    int? EnableCardHints { get; }
    int? EnableGifts { get; }
    int? EnableFriendsOnlineStatuses { get; }
    int? EnableVibration { get; }
}
//------------------------------------------------------------------------
public interface INodeObservable
{
    void OnDestroyObserver();
}
//------------------------------------------------------------------------
public interface ISample
{
    void Sample(float _Time);
}
//------------------------------------------------------------------------
public interface IScreenshotPublisher
{
    /// <summary>
    /// Uploading is asynchronous: the result string arrives through the returned Promise rather
    /// than as a return value.
    /// </summary>
    Promises.Promise<string> UploadScreenshot(Texture2D _Screenshot);
    string UploadScreenshotLabel { get; }
}
//------------------------------------------------------------------------
public interface ISocialMobileTracker
{
    void LogEvent(string _Event, Dictionary<string, object> _Parameters);
    void LogPurchase(double _Amount, string _Currency);
}
//------------------------------------------------------------------------
public interface IState
{
    /// <summary>
    /// IsInited is the only settable member, so callers can mark initialisation from outside;
    /// StartTime and StopTime are read-only.
    /// </summary>
    bool IsInited { get; set; }
    float StartTime { get; }
    float StopTime { get; }
    void Start();
    void Stop();
    void Update(float _Time);
}
//------------------------------------------------------------------------
public interface IText
{
    List<UIQuad> GetSprites();
    string Text { get; set; }
    /// <summary>
    /// RenderedText has a setter alongside Text, so the source string and its rendered UIString can
    /// be set independently.
    /// </summary>
    UIString RenderedText { get; set; }
    Rect Bounding { get; }
    UIStyle TextStyle { get; }
}
//------------------------------------------------------------------------
public interface ITimeProvider
{
    float deltaTime { get; }
    float time { get; }
    /// <summary>
    /// These return IEnumerator so a coroutine can yield on them; each implementation decides what
    /// counts as a frame or a second.
    /// </summary>
    IEnumerator WaitForNewFrame();
    IEnumerator WaitForSeconds(float _Duration);
}
//------------------------------------------------------------------------
public interface IUIBlackjackTableFilter
{
    void UpdateCategory(int _CategoryID, bool _Instant);
}
//------------------------------------------------------------------------
public interface IUIFriendsFilter
{
    void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _SelectedFriend);
    void SwitchDisplayFriend(bool _Value, bool _UpdateCategory);
}
//------------------------------------------------------------------------
public interface IUIPokerTableFilter
{
    void UpdateDifficulty(PokerTableDifficulty _Difficulty, bool _Instant);
    void UpdateDeskCategory(int _Categoty, bool _Instant);
    void UpdateEmptyFlag(bool _Value);
}
//------------------------------------------------------------------------
public interface IUIRepackagingAtlas
{
    RectanglePacker CrtRectanglePacker(int _Width, int _Height, RectanglePacker _SourcePacker);
}
//------------------------------------------------------------------------
public interface IUIRouletteTableFilter
{
    void UpdateType(RouletteType _RouletteType);
    void UpdateGameType(UILobbyController.GameMode _GameType);
    void UpdateCategory(int _CategoryID, bool _Instant);
}
//------------------------------------------------------------------------
public interface IUITableCollection
{
    /// <summary>
    /// _Reload is a per-call switch, while ShowFriends is a settable property of the collection
    /// itself.
    /// </summary>
    void UpdateTableView(TableInfo[] _Tables, bool _Reload);
    void RemoveTables();
    bool ShowFriends { get; set; }
}
//------------------------------------------------------------------------
public interface IUITableDisplay
{
    /// <summary>
    /// _Immediate defaults to false, so a plain SelectTable(table) call passes false.
    /// </summary>
    void SelectTable(TableInfo _Table, bool _Immediate = false);
}
//------------------------------------------------------------------------
public interface IUITablesLoader
{
    void CreateLoader();
    void RemoveLoader();
}
//------------------------------------------------------------------------
public interface IWheelSampler
{
    TrackListStore.TrackDesc CurrentTrack { get; }
    bool TrackReverse { get; }
    /// <summary>
    /// Shares CurrentTrack and TrackReverse with IBallSampler and adds the Ball; one class may
    /// implement both, since one matching member satisfies both interfaces.
    /// </summary>
    Ball Ball { get; }
}
