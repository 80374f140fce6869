/*
 * Shows a weekly tournament's friends rating panel: a tinted background, a header row, a loader,
 * and a scrolling list that is built once the data arrives. Creation requests the tournament
 * rating asynchronously. Its callback stores the top places and then either fetches social-network
 * friends first or builds the list straight away. The list's query callback merges rating places,
 * game friends missing from the rating, and cached social friends or a login prompt into one mixed
 * list, and the view callback picks a row type for each entry. Success, failure and cancel paths
 * all go through FinishFriendsPopulation, which rebuilds the list and removes the loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWeeklyTournamentRatingFriends : UINode
{
    /// <summary>
    /// Height of the header row, and the top inset that keeps the list below it.
    /// </summary>
    private const        Int32   SEPARATOR_HEIGHT    = 28;
    private const        Int32   SHADOW_OFFSET       = 12;
    /// <summary>
    /// Marker string added to the item list; the view delegate matches it through ToString to build
    /// the social login node instead of a separator label.
    /// </summary>
    private const        String  LOGIN_SOCIAL_BUTTON = "LOGIN_SOCIAL_BUTTON";

    /// <summary>
    /// Recomputed on every read, so a suffix attached later (see AttachAttribute) can change the
    /// tint: red with the VIP suffix, purple otherwise.
    /// </summary>
    private Color32 BackgroundColor { get { return this.HasVipSuffix() ? new Color32(0x85, 0x11, 0x11, 0xFF) : new Color32(0x52, 0x3A, 0x70, 0xFF); } }
    private UIImage                     m_Background;
    private UINode                      m_ContentNode;
    private UIObjectsList               m_ObjectList;
    private WeeklyTournamentInfo        m_Tournament;
    private WeeklyTournamentPlace[]     m_Top;
    private UILoader                    m_Loader;
    /// <summary>
    /// Static, so the social friends cache outlives this panel and is shared by every instance; it
    /// is reused only while the current account ID equals the one stored when it was fetched.
    /// </summary>
    private static UInt64               m_AccountIdCache;
    private static List<SocialFriend>   m_SocialCache;

    public static UIWeeklyTournamentRatingFriends Create(UINode _Group, String _ID, Rect _Rect, WeeklyTournamentInfo _Tournament)
    {
        var t = UITools.CreateObject<UIWeeklyTournamentRatingFriends>(_Group, _ID);
        t.Create(_Rect, _Tournament);
        return t;
    }
    private void Create(Rect _Rect, WeeklyTournamentInfo _Tournament)
    {
        Create(_Rect);
        m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("white_pattern"));
        m_Background.Color = BackgroundColor;
        m_ContentNode = UINode.Create(this, "content", RectInLCS);
        // Covers the whole panel until FinishFriendsPopulation removes it.
        m_Loader = UILoader.Create(this, "loader", RectInLCS, String.Empty);
        CreateHeaders();

        m_Tournament = _Tournament;
        m_Tournament.GetRatingAsync(true, (top) =>
        {
            // The panel may have been removed before the rating arrives, so nothing is built in
            // that case.
            if (this.IsNULL())
                return;
            m_Top = top;
            FriendListProviderSocialManager social = SocialManager.Instance as FriendListProviderSocialManager;
            // When friends can be fetched now, they are loaded before the list is built; otherwise
            // the list is built at once and may show the login prompt.
            if (social != null && social.IsLoginValid && social.CanGetFriends)
                AddSocialFriends();
            else
                FinishFriendsPopulation();
        }, true);
    }

    private void RecreateObjectList()
    {
        if (this.IsNULL())
            return;
        // Removing the previous list keeps repeated rebuilds, such as after a social login, from
        // stacking lists.
        if (m_ObjectList.IsNotNULL())
            m_ObjectList.Remove();
        // The RectOffset trims SEPARATOR_HEIGHT (28) from the top, so the list starts under the
        // header.
        m_ObjectList = UIObjectsList.Create(m_ContentNode, "friends_object_list", new RectOffset(0, 0, SEPARATOR_HEIGHT, 0).Remove(RectInLCS), (string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response) => // find delegate
        {
            ArrayList friends = new ArrayList();
            friends.AddRange(m_Top);
            // Only an active tournament adds the non-playing and social sections; otherwise the
            // list holds just the rating places.
            if (m_Tournament.IsActive)
            {
                // A friend counts as not playing when no place has a Player equal to them.
                List<PlayerInfo> nonPlayingFriends = FriendManager.instance.Friends.Where(f => m_Top.FirstOrDefault(p => p.Player == f) == null).ToList();
                if (nonPlayingFriends.Count() > 0)
                {
                    friends.Add(Language.Get("TOURNAMENTS_WEEKLY_RATING_NOT_PLAYING_FRIENDS").ToUpperInvariant());
                    friends.AddRange(nonPlayingFriends);
                }
                // A cached social list from another account is ignored and treated like a missing
                // cache.
                if (m_AccountIdCache == Account.instance.ID && m_SocialCache != null)
                {
                    friends.Add(Language.Get("INVITE_FRIENDS_BUTTON_TEXT").ToUpperInvariant());
                    friends.AddRange(m_SocialCache);
                }
                else
                {
                    FriendListProviderSocialManager social = SocialManager.Instance as FriendListProviderSocialManager;
                    // When the login is valid but nothing is cached, and when the manager is
                    // another type, no social section is added.
                    if (social != null)
                        if (!social.IsLoginValid || !social.CanGetFriends)
                        {
                            // An empty string renders as an unstyled separator, giving a gap above
                            // the login node.
                            friends.Add(String.Empty);
                            friends.Add(LOGIN_SOCIAL_BUTTON);
                        }
                }
            }
            if (_Response != null)
                _Response(friends, _QueryID, _Reset);
        }, (UINode _Group, string _Background, object _Item, int _Index) => // create view delegate
        {
            if (_Item is WeeklyTournamentPlace)
            {
                // The rank is looked up from the place's number, while the row index passed to the
                // row is one-based: the first entry, at index 0, gets 1.
                WeeklyTournamentRank rank = m_Tournament.GetRankByPlace((_Item as WeeklyTournamentPlace).PlaceNumber);
                return UIWeeklyTournamentRatingPlayingFriendItem.Create(_Group, "item" + _Index, new Rect(0f, 0f, RectInLCS.width, 68f), _Item as WeeklyTournamentPlace, rank, _Index + 1);
            }
            if (_Item is PlayerInfo)
            {
                return UIWeeklyTournamentRatingInvitableFriendItem.Create(_Group, "item" + _Index, new Rect(0f, 0f, RectInLCS.width, 68f), _Item as PlayerInfo);
            }
            if (_Item is SocialFriend)
            {
                return UIWeeklyTournamentRatingSocialFriendItem.Create(_Group, "item" + _Index, new Rect(0f, 0f, RectInLCS.width, 68f), _Item as SocialFriend);
            }
            // Checked before the generic string branch, so the marker is never shown as a label.
            if (_Item.ToString() == LOGIN_SOCIAL_BUTTON)
            {
                // Pressing the node runs AddSocialFriends, which ends by rebuilding this list.
                return UIGetSocialFriendsNode.Create(_Group, "get_social_friends", new Rect(0.0f, 0.0f, RectInLCS.width, 250.0f), () => { AddSocialFriends(); });
            }
            else
            {
                String s = _Item.ToString();
                // Non-empty strings are section titles with a background style; an empty one gets
                // no style.
                return UIObjectsListItemSeparator.Create(_Group, "label", new Rect(0f, 0f, RectInLCS.width, 40f), s, String.IsNullOrEmpty(s) ? null : UIRender.GetStyle("tournaments_rating_background_label"));
            }
        }, null, null, "tournaments_rating_background_player", false);

        // Runs the find delegate at once, so the list fills as soon as it is created.
        m_ObjectList.SearchAgainUsingLastQuery(true);
    }

    private void CreateHeaders()
    {
        var header = UINode.Create(this, "header", new Rect(0.0f, 0.0f, RectInLCS.width, SEPARATOR_HEIGHT));
        // The background is 40 high, taller than the 28-high text row.
        UIImage.Create(this, "header_background", new Rect(0f, 0f, RectInLCS.width, 40f), UIRender.GetStyle("tournaments_rating_separator_ver_full"));
        UIText.Create(this, "header_friends", new Rect(110f, 0f, 200f, SEPARATOR_HEIGHT), Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_RATING_HEADER_FRIENDS"), 1).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_separator_text"));
        UIText.Create(this, "header_points", new Rect(RectInLCS.width - 435f, 0f, 190f, SEPARATOR_HEIGHT), Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_POINTS_LONG_TEXT"), String.Empty).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_separator_text"));
        UIText.Create(this, "header_rank", new Rect(RectInLCS.width - 215f, 0f, 215f, SEPARATOR_HEIGHT), Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_RATING_HEADER_RANK"), String.Empty).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_separator_text"));
    }
    /// <summary>
    /// Initialises the social manager, then asks for friends without the app. Success stores them
    /// with the current account ID. Each fail or cancel callback logs and still calls
    /// FinishFriendsPopulation. Nothing happens when the manager is not a
    /// FriendListProviderSocialManager.
    /// </summary>
    private void AddSocialFriends()
    {
        FriendListProviderSocialManager socialManager = SocialManager.Instance as FriendListProviderSocialManager;
        if (socialManager != null)
        {
            Promises.Promise socialInit = socialManager.DoInit();
            socialInit.OnFail(() =>
            {
                Print.LogError("Failed socialmanager init");
                FinishFriendsPopulation();
            });
            socialInit.OnCancel(() =>
            {
                Print.LogError("Cancel socialmanager init");
                FinishFriendsPopulation();
            });
            socialInit.OnSuccess(() =>
            {
                if (this.IsNULL())
                    return;
                Promises.Deferred<List<SocialFriend>> friendsFound = socialManager.GetFriendsWithoutApp();
                friendsFound.OnSuccess(_FriendList =>
                {
                    m_AccountIdCache = Account.instance.ID;
                    m_SocialCache = _FriendList;
                    // RecreateObjectList returns early if the panel is already gone, so this
                    // callback needs no check of its own.
                    FinishFriendsPopulation();
                });
                friendsFound.OnCancel(() =>
                {
                    Print.LogError("Cancel getting friends");
                    FinishFriendsPopulation();
                });
                friendsFound.OnFail(() =>
                {
                    Print.LogError("Fail to get friends");
                    FinishFriendsPopulation();
                });
            });
        }
    }
    private void FinishFriendsPopulation()
    {
        RecreateObjectList();
        // After the first call the loader is gone, so later rebuilds skip this step.
        if (m_Loader.IsNotNULL())
            m_Loader.Remove();
    }

    public override void AttachAttribute(Int32 _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);
        // Reapplies the tint because BackgroundColor depends on the suffix; the null check covers
        // attributes that arrive before the background exists.
        if (_Attribute is UIAttributeForceSuffix && m_Background.IsNotNULL())
            m_Background.Color = BackgroundColor;
    }
}
