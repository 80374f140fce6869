/*
 * Builds a chat settings panel for a table: a dealer and player avatar grid with mute toggles, an
 * all-players mute toggle, and a spectators area with its own mute toggle and lock icons. Create
 * lays out the frame, caption, separator, empty seat holes and observer art once. It then calls
 * UpdateAvatars and UpdateObserverLocks, which each clear their own child node and rebuild it from
 * the table's mute flags. The table's PlayerAdded and PlayerRemoved events and the all-players
 * toggle rebuild the avatars, while both observer toggles set ObserversMuted and rebuild the lock
 * layer. RowOffset moves the seats down 60 units when they fit in one row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIChatBlock : UINode
{
    /// <summary>
    /// Seats per row in m_AvailablePlayerRects. RowOffset compares the number of seats to show
    /// against it.
    /// </summary>
    const int ROW_CELLS_COUNT = 5;
    const float AVATAR_SIZE = 120;
    const float AVATAR_NICK_OFFSET = 25;
    const float AVATAR_VERTICAL_OFFSET = 40;
    const float AVATAR_HORIZONTAL_OFFSET = 8;
    const float INNER_FRAME_VERTICAL_OFFSET = 45;
    const float INNER_FRAME_HORIZONTAL_OFFSET = 10;

    const float ALL_PLAYERS_TOGGLE_LEFT = 670;
    const float ALL_PLAYERS_TOGGLE_TOP = 75;
    const float OBSERVERS_PLAYERS_TOGGLE_TOP = 400;
    const float ALL_PLAYERS_TOGGLE_LABEL_HEIGHT = 60;
    const float TOGGLE_LABEL_OFFSET = 5;

    /// <summary>
    /// When true, the block is 480 tall instead of 550, the observers layer sits 140 units higher,
    /// and RowOffset is always 0.
    /// </summary>
    bool m_OnPlayerRowMode = false;

    Table m_Table = null;
    UINode m_AvatarNode = null;
    UINode m_LastEmptyAvatar = null;
    UINode m_ObserversLocks = null;
    UINode m_ObserveresNode = null;

    /// <summary>
    /// Ten seat slots in two rows of five, 128 units apart horizontally. Slot 0 belongs to the
    /// dealer.
    /// </summary>
    readonly Rect[] m_AvailablePlayerRects = new []
    {
        new Rect(30,  40,  AVATAR_SIZE, AVATAR_SIZE),
        new Rect(158, 40,  AVATAR_SIZE, AVATAR_SIZE),
        new Rect(286, 40,  AVATAR_SIZE, AVATAR_SIZE),
        new Rect(414, 40,  AVATAR_SIZE, AVATAR_SIZE),
        new Rect(542, 40,  AVATAR_SIZE, AVATAR_SIZE),

        new Rect(30,  200, AVATAR_SIZE, AVATAR_SIZE),
        new Rect(158, 200, AVATAR_SIZE, AVATAR_SIZE),
        new Rect(286, 200, AVATAR_SIZE, AVATAR_SIZE),
        new Rect(414, 200, AVATAR_SIZE, AVATAR_SIZE),
        new Rect(542, 200, AVATAR_SIZE, AVATAR_SIZE)
    };
    /// <summary>
    /// The first Places + 1 slots, one for each seat including the dealer.
    /// </summary>
    Rect[] m_PlayerRects = null;
    /// <summary>
    /// One hole for each used seat, in the same order as m_PlayerRects.
    /// </summary>
    List<UIImage> m_EmptyHoles;
    
    public static UIChatBlock Create(UINode _Group, String _ID, Rect _Rect, bool _OnPlayerRowMode, Table _Table)
    {
        UIChatBlock res = UITools.CreateObject<UIChatBlock>(_Group, _ID);
        res.Create(_Rect, _OnPlayerRowMode, _Table);
        return res;
    }

    public void Create(Rect _Rect, bool _OnPlayerRowMode, Table _Table)
    {
        // The height is fixed by the mode; only the position and width of _Rect are kept.
        Create(new Rect(_Rect.x, _Rect.y, _Rect.width, _OnPlayerRowMode ? 480 : 550));
        m_OnPlayerRowMode = _OnPlayerRowMode;
        m_Table = _Table;

        // Without a table nothing else is built, and UpdateAvatars and UpdateObserverLocks would
        // return early.
        if (m_Table.IsNULL())
        {
            return;
        }

        m_Table.PlayerAdded += this.TableOnPlayerAdded;
        m_Table.PlayerRemoved += this.TableOnPlayerRemoved;

        int sitsAmount = m_Table.Session.Table.Places + 1; // count dealer too
        // Places must be at most 9, because GetRange throws for a count beyond the 10 slots. For
        // example, Places 5 takes slots 0..5.
        m_PlayerRects = new List<Rect>(m_AvailablePlayerRects).GetRange(0, sitsAmount).ToArray();

        UIStyle captionStyle = UIRender.GetStyle("block_chat_semibold_shadow");
        Rect captionRect = new Rect(0, 0, RectInLCS.width, 30);
        UIText.Create(this, "Caption", captionRect, Language.Get("CHAT_BLOCK_CAPTION"), captionStyle);

        UIStyle innerFrameStyle = UIRender.GetStyle("menu_inner_frame");
        Rect innerFrameRect = new Rect(INNER_FRAME_HORIZONTAL_OFFSET,
            INNER_FRAME_VERTICAL_OFFSET,
            RectInLCS.width - 20,
            RectInLCS.height - INNER_FRAME_VERTICAL_OFFSET - 7);

        var innerFrameNode = UINode.Create(this, "InnerFrame", innerFrameRect);
        // In row mode y is -140 and the height grows by 140, so the layer moves up while its
        // bottom stays at the frame's bottom.
        var observersY = m_OnPlayerRowMode ? -140.0f : 0.0f;
        m_ObserveresNode = UINode.Create(innerFrameNode, "ObserveresNode", new Rect(0, observersY, innerFrameNode.RectInLCS.width, innerFrameNode.RectInLCS.height - observersY));
        
        UIFrame.Create(innerFrameNode, "InnerFrame", innerFrameNode.RectInLCS, innerFrameStyle);

        m_EmptyHoles = new List<UIImage>(m_AvailablePlayerRects.Length);
        for (int i = 0; i < m_PlayerRects.Length; i++)
        {
            Rect rowOffsetRect = m_PlayerRects[i];
            rowOffsetRect.y += RowOffset;
            UIImage hole = UIImage.Create(innerFrameNode, "EmptyAvatar", rowOffsetRect, UIRender.GetStyle("block_chat_empty_place"));
            // The last hole is the seat that UpdateAvatars shows only while spectating.
            if (i + 1 == m_PlayerRects.Length)
            {
                m_LastEmptyAvatar = hole;
            }

            m_EmptyHoles.Add(hole);
        }

        // Created after the holes. UpdateAvatars empties and refills this node.
        m_AvatarNode = UINode.Create(innerFrameNode, "AvatarNode", innerFrameNode.RectInLCS);

        // The toggle, and its label at 15 minus the 5-unit label offset, shift by RowOffset
        // together with the seats.
        Rect allMuteToggleRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, ALL_PLAYERS_TOGGLE_TOP + RowOffset, 144, 44);
        Rect allMuteLabelRect = new Rect(
            ALL_PLAYERS_TOGGLE_LEFT,
            15 + RowOffset - TOGGLE_LABEL_OFFSET,
            144,
            ALL_PLAYERS_TOGGLE_LABEL_HEIGHT);

        UIUtils.CreateToggle(innerFrameNode,
            allMuteToggleRect,
            m_Table.AllMuted,
            (bool _Value) => {
            // The avatar toggles take their state and Condition from AllMuted, so they are rebuilt
            // at once.
            m_Table.AllMuted = _Value;
            UpdateAvatars();
            // The click is logged only when the remote flag is set.
            if (RemoteConfig.LogPokerTableButton)
            {
                StatisticManager.LogUIButtonClick("chat_block_lock_all_players");
            }

            return true;
            });

        UIText.Create(innerFrameNode, "AllToggleLabel", allMuteLabelRect, Language.Get("CHAT_BLOCK_ALL"), captionStyle);

        // The separator runs just under the first seat row in row mode and under the second row
        // otherwise.
        var separatorY = m_OnPlayerRowMode ? 165f : 325f;
        Rect separatorRect = new Rect(20, separatorY, innerFrameNode.RectInLCS.width - 40, 4);
        UIStyle separatorStyle = UIRender.GetStyle("chat_block_separator");
        UIImage.Create(innerFrameNode, "Separator", separatorRect, separatorStyle);

        Rect observerslabelRect = new Rect(separatorRect.x, separatorRect.y + (m_OnPlayerRowMode ? 14 : 4), separatorRect.width, 30);
        UIText.Create(innerFrameNode, "ObserversLabel", observerslabelRect, Language.Get("CHAT_BLOCK_FROM_LOBBY"), captionStyle);

        UIStyle observersBackgroundStyle = null;
        // Only poker, roulette and blackjack get a background style. Other games get no observer
        // art and no image toggle.
        if (_Table.Session.Table.GameID == GameID.POKER)
        {
            observersBackgroundStyle = UIRender.GetStyle(AppConfig.IS_ODNOKLASSNIKI ? "chat_block_observers_poker_ok" : "chat_block_observers_poker");
        }
        else if (_Table.Session.Table.GameID == GameID.ROULETTE)
        {
            observersBackgroundStyle = UIRender.GetStyle("chat_block_observers_roulette");
        }
        else if (_Table.Session.Table.GameID == GameID.BLACKJACK)
        {
            observersBackgroundStyle = UIRender.GetStyle("chat_block_observers_blackjack");
        }

        UIStyle observersPeopleStylleLeft = UIRender.GetStyle("chat_block_observers_people_left");
        UIStyle observersPeopleStylleRight = UIRender.GetStyle("chat_block_observers_people_right");

        // If any of the three styles is missing, the art and the image toggle are skipped, but the
        // lock layer below is still built.
        if (observersBackgroundStyle != null && observersPeopleStylleLeft != null && observersPeopleStylleRight != null)
        {
            Rect observersPeopleRectLeft = new Rect(80, 365, observersPeopleStylleLeft.SpriteSize.width, AVATAR_SIZE);
            // The right figure is right-aligned to x 600, mirroring the left one at x 80; the
            // clickable toggle spans 80..580.
            Rect observersPeopleRectRight = new Rect(600 - observersPeopleStylleRight.SpriteSize.width, 365, observersPeopleStylleRight.SpriteSize.width, AVATAR_SIZE);
            UIImage.Create(m_ObserveresNode, "ObserverImageLeft", observersPeopleRectLeft, observersPeopleStylleLeft);
            UIImage.Create(m_ObserveresNode, "ObserverImageRight", observersPeopleRectRight, observersPeopleStylleRight);

            Rect observersRect = new Rect(80, 365, 500, AVATAR_SIZE);

            UIToggle.Create(
                m_ObserveresNode,
                "ObserversToggleImage",
                observersRect,
                m_Table.ObserversMuted,
                string.Empty,
                observersBackgroundStyle,
                (bool _Value) =>
                {
                    m_Table.ObserversMuted = _Value;
                    UpdateObserverLocks();
                    if (RemoteConfig.LogPokerTableButton)
                    {
                        StatisticManager.LogUIButtonClick("chat_block_lock_observers_image");
                    }
                });
        }

        // Created after the observer art and the image toggle, and covering the whole observers
        // layer.
        m_ObserversLocks = UINode.Create(m_ObserveresNode, "ObserversLocks", new Rect(0, 0, innerFrameNode.RectInLCS.width, m_ObserveresNode.RectInLCS.height));

        UpdateAvatars();
        UpdateObserverLocks();
    }

    /// <summary>
    /// Unsubscribes after the base teardown, so table events no longer rebuild the avatars.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (m_Table.IsNotNULL())
        {
            m_Table.PlayerAdded -= this.TableOnPlayerAdded;
            m_Table.PlayerRemoved -= this.TableOnPlayerRemoved;
        }
    }

    /// <summary>
    /// Clears and rebuilds the lock layer from ObserversMuted. The layer holds a labelled toggle on
    /// the right and two lock icons over the left and right of the observer image.
    /// </summary>
    void UpdateObserverLocks()
    {
        if (m_Table.IsNULL() || m_ObserversLocks.IsNULL())
        {
            return;
        }

        m_ObserversLocks.RemoveAllNodes();
        
        // Unlike the all-players toggle, these positions ignore RowOffset and move only with the
        // observers layer.
        Rect observersToggleRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, OBSERVERS_PLAYERS_TOGGLE_TOP, 144, 44);
        Rect observersColockLabelRect = new Rect(ALL_PLAYERS_TOGGLE_LEFT, 335, 144, ALL_PLAYERS_TOGGLE_LABEL_HEIGHT);

        UIUtils.CreateToggle(m_ObserversLocks,
            observersToggleRect,
            m_Table.ObserversMuted,
            (bool _Value) =>
            {
                m_Table.ObserversMuted = _Value;
                // The rebuild replaces this toggle and the lock icons with new ones that show the
                // new value.
                UpdateObserverLocks();
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("chat_block_lock_observers_toggle");
                }
                return true;
            });

        UIText.Create(m_ObserversLocks, "AllToggleLabel", observersColockLabelRect, Language.Get("CHAT_BLOCK_SPECTATORS"), UIRender.GetStyle("block_chat_semibold_shadow"));

        UINode lockersNode = UINode.Create(m_ObserversLocks, "Toggles", new Rect(0, 0, 0, 0));
        UIToggle toggleLeft = UIToggle.Create(lockersNode, "PlayerLockToggle", new Rect(110, 380, 60, 80), m_Table.ObserversMuted, string.Empty, UIRender.GetStyle("chat_block_locker_toggle"));
        UIToggle toggleRight = UIToggle.Create(lockersNode, "PlayerLockToggle", new Rect(510, 380, 60, 80), m_Table.ObserversMuted, string.Empty, UIRender.GetStyle("chat_block_locker_toggle"));
        toggleLeft.Condition = true;
        toggleRight.Condition = true;

        // The lock icons only show the state, because their parent node ignores events.
        lockersNode.IgnoreEvents = true;
    }

    /// <summary>
    /// Clears and rebuilds the avatar layer. The dealer goes in slot 0 and each non-account player
    /// in slots 1, 2 and so on, each with a lock toggle and a nickname above it. Finally the empty
    /// holes move to the current RowOffset.
    /// </summary>
    void UpdateAvatars()
    {
        if (m_Table.IsNULL() || m_AvatarNode.IsNULL())
        {
            return;
        }

        // The last hole is shown only while the session is spectating.
        m_LastEmptyAvatar.gameObject.SetActive(m_Table.Session.Spectate);

        m_AvatarNode.RemoveAllNodes();

        Rect rect = m_PlayerRects[0];
        rect.y += RowOffset;
        UIImage dealerAvatar = UIImage.Create(m_AvatarNode, "DealerAvatar", rect, UIRender.GetStyle("chat_dealer_avatar"));
        // Shows as locked when everyone or the dealer is muted. Its Condition is false while
        // AllMuted holds.
        UIToggle dealerToggle = UIToggle.Create(
             m_AvatarNode,
             "PlayerLockToggle",
             rect,
             m_Table.AllMuted || m_Table.DealerMuted,
             string.Empty,
             UIRender.GetStyle("chat_block_locker_toggle"),
             (bool _Value) =>
             {
                 m_Table.DealerMuted = _Value;
             });

        dealerToggle.Condition = !m_Table.AllMuted;

        // The nickname strip is 25 units tall and sits directly above the avatar.
        Rect nickRect = new Rect(m_PlayerRects[0].x, m_PlayerRects[0].y - AVATAR_NICK_OFFSET + RowOffset, m_PlayerRects[0].width, AVATAR_NICK_OFFSET);
        UIText.Create(m_AvatarNode, "DealerNick", nickRect, Language.Get("DEALER"), UIRender.GetStyle("chat_block_nick_label"));

        // Players whose Info.IsAccount is true are left out. The rest must number at most Places,
        // since player i uses slot i + 1.
        var playersInTable = m_Table.Players.Where((_Player) => !_Player.Info.IsAccount).ToArray();
        for (int i = 0; i < playersInTable.Length; i++)
        {
            Rect playerRect = m_PlayerRects[i + 1];
            Rect adjustedRect = new Rect(playerRect.x, playerRect.y + RowOffset, playerRect.width, playerRect.height);
            Rect nickPlayerRect = new Rect(playerRect.x, playerRect.y - AVATAR_NICK_OFFSET + RowOffset, playerRect.width, AVATAR_NICK_OFFSET);
            Rect toggleRect = new Rect(playerRect.x, playerRect.y + RowOffset, playerRect.width, playerRect.height);

            // The player is copied into a local declared inside the loop, so each callback mutes
            // its own player. A for loop's i is one shared variable that every closure would see
            // at its final value.
            PlayerBase player = playersInTable[i];
            UIPlayerAvatar.Create(m_AvatarNode, "PlayerAvatar", adjustedRect, player.Info, false);
            UIToggle playerToggle = UIToggle.Create(m_AvatarNode, "PlayerLockToggle", toggleRect, m_Table.AllMuted || playersInTable[i].Muted, string.Empty, UIRender.GetStyle("chat_block_locker_toggle"),
            (bool _ToggleValue) =>
            {
                if (player != null)
                {
                    player.Muted = _ToggleValue;
                }
                if (RemoteConfig.LogPokerTableButton)
                {
                    StatisticManager.LogUIButtonClick("chat_block_lock_player");
                }
            });

            playerToggle.Condition = !m_Table.AllMuted;
            UIText.Create(m_AvatarNode, "PlayerNick", nickPlayerRect, player.Info.Nick, UIRender.GetStyle("chat_block_nick_label"));

        }

        // RowOffset depends on who is at the table, so the holes laid out in Create are moved to
        // the current value.
        var downShift = RowOffset;

        for (int i = 0; i < m_EmptyHoles.Count; i++)
        {
            if (i < m_PlayerRects.Length)
            {
                Rect playerRect = m_PlayerRects[i];
                playerRect.y += downShift;

                if (m_EmptyHoles[i].IsNotNULL())
                {
                    m_EmptyHoles[i].Rect = playerRect;
                }
            }
        }
    }

    /// <summary>
    /// The vertical shift for the seats and the all-players toggle. It is 0 in row mode; otherwise
    /// it is 60 when the seats to show fit one row of five. For example, Places 5 gives 6 seats:
    /// with an account player at the table 5 remain, giving 60, and without one 6 remain, giving 0.
    /// </summary>
    float RowOffset
    {
        get
        {
            if (m_OnPlayerRowMode)
            {
                return 0;
            }

            var sitsAmount = m_Table.Session.Table.Places + 1; // count Dealer too
            var hasPlayerOnAvatarNode = m_Table.Players.FirstOrDefault(_Player => _Player.Info.IsAccount) != null;

            // minus Player in Player node, but always have empty hole node
            var numOfPlayers = hasPlayerOnAvatarNode ? sitsAmount - 1 : sitsAmount;

            var rowShouldBeShifted = numOfPlayers <= ROW_CELLS_COUNT;

            return rowShouldBeShifted ? ALL_PLAYERS_TOGGLE_LABEL_HEIGHT : 0;
        }
    }

    /// <summary>
    /// Both table events log and then rebuild the whole avatar layer.
    /// </summary>
    void TableOnPlayerRemoved(PlayerBase _Player)
    {
        Print.Log("Leave");
        UpdateAvatars();
    }

    void TableOnPlayerAdded(PlayerBase _Player)
    {
        Print.Log("Enter");
        UpdateAvatars();
    }
}
