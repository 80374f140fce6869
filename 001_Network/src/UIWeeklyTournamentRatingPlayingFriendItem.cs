/*
 * Builds one weekly-tournament rating row for a playing friend: a background that differs when the
 * player is the account owner, and a place widget that shows _PlaceOverride instead of the place
 * number stored in _Place. The static Create makes the object and then calls the private Create to
 * lay it out.
 */
using UnityEngine;

public class UIWeeklyTournamentRatingPlayingFriendItem : UIObjectsListItem
{
    public static UIWeeklyTournamentRatingPlayingFriendItem Create (UINode _Group, string _ID, Rect _Rect, WeeklyTournamentPlace _Place, WeeklyTournamentRank _Rank, int _PlaceOverride)
    {
        var instance = UITools.CreateObject<UIWeeklyTournamentRatingPlayingFriendItem> (_Group, _ID);
        instance.Create (_Rect, _Place, _Rank, _PlaceOverride);
        return instance;
    } //Create

    void Create (Rect _Rect, WeeklyTournamentPlace _Place, WeeklyTournamentRank _Rank, int _PlaceOverride)
    {
        base.Create (_Rect);

        var placeItemStyle = _Place.Player.IsAccount ? UIRender.GetStyle ("tournaments_rating_background_me") : UIRender.GetStyle ("tournaments_rating_background_friend");
        UIImage.Create (this, "background", RectInLCS, placeItemStyle);
        // Column widths always sum to the row width. Example: for a row 1000 wide they are 110,
        // 455, 220 and 215.
        UIWeeklyTournamentPlace.Create (this, "place_content", new Rect (0, 6, RectInLCS.width, RectInLCS.height - 15), new WeeklyTournamentPlace { PlaceNumber = _PlaceOverride, Player = _Place.Player }, _Rank, new float[] { 110, RectInLCS.width - 545, 220, 215 });
    } //Create
} //UIWeeklyTournamentRatingPlayingFriendItem
