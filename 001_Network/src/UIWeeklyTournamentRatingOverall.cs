/*
 * Shows a weekly tournament's overall rating as two scroll areas that move together: player rows
 * on the left, and each rank's reward panel on the right. The rating is fetched asynchronously.
 * The callback first computes a RankInfo per rank: the top and bottom of its section on each side
 * and the ratio between their scroll ranges. It then builds the left list, the right panels, a
 * sticky header and a bar showing the local player's row. Dragging either side calls OnUpdateLeft
 * or OnUpdateRight. Each recomputes the other side's offset from the topmost visible rank, then
 * repositions the pinned reward panels, the header text and the player bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every vertical position in m_Ranks is measured from the top of the unscrolled content. A
/// movable's Offset.y is added to it to get the on-screen y. Scrolling down makes the offset
/// negative.
/// </summary>
public class UIWeeklyTournamentRatingOverall : UINode
{
    /// <summary>
    /// Caps a rank's right-side section at 1.2 screen heights, so reward panels scroll a shorter
    /// distance than long player lists.
    /// </summary>
    private const float RIGHT_CONTENT_MAX_HEIGHT_COEFF = 1.2f;
    
    private const float SEP_HEIGHT = 28f;
    private const float SEP_LABEL_PRETENDENTS_POS_X = 105f;
    private const float MY_VIEW_HEIGHT = 68f;
    /// <summary>
    /// Used both as the height of one reward or places text line and as the left margin of the
    /// right-side labels.
    /// </summary>
    private const float LABEL_RIGHT_PLACES_HEIGHT = 30f;
    private const float LABEL_PLACE_WIDTH = 110f;
    private const float LABEL_POINTS_WIDTH = 180f;
    
    /// <summary>
    /// Layout of one rank on both sides, filled once by CreateRanksInfo in rank order and only read
    /// afterwards.
    /// </summary>
    private class RankInfo
    {
        public float					LeftPosStart;
        public float					LeftPosEnd;
        /// <summary>
        /// At least as tall as both the left rows and the right content. The difference is padded
        /// with a LeftItemEmpty.
        /// </summary>
        public float					LeftHeight;
        
        public float					RightPosStart;
        public float					RightPosEnd;
        /// <summary>
        /// LeftHeight capped at RIGHT_CONTENT_MAX_HEIGHT_COEFF screens.
        /// </summary>
        public float					RightHeight;
        
        /// <summary>
        /// Sum of the rank's real left rows (header, places, skip labels, or the empty-rank block),
        /// before any padding is added.
        /// </summary>
        public float					LeftInnerHeight;
        public float					RightInnerHeight;
        /// <summary>
        /// Ratio of the right section's scroll range to the left section's scroll range. It
        /// converts a left scroll inside the rank into a right scroll, and HeightDifferInverse does
        /// the reverse.
        /// </summary>
        public float					HeightDiffer;
        public float					HeightDifferInverse;
        /// <summary>
        /// Pinned reward panel, kept outside the right draggable and positioned by
        /// MoveRightInnerNodes.
        /// </summary>
        public UINode					RightInnerNode;
        
        /// <summary>
        /// Span of place numbers from the first to the last listed player in the rank; 0 if none
        /// are listed.
        /// </summary>
        public int						PretendentsNumber;
        public List<LeftItem>			LeftItems = new List<LeftItem>();
    }
    
    private WeeklyTournamentInfo            m_TnInfo;
    private int                             m_LeftBlockWidth;
    private int                             m_RightBlockWidth;
    
    private List<RankInfo>                  m_Ranks = new List<RankInfo>();
    private UIObjectsList                   m_LeftObjectList;
    private UIDraggable                     m_Left;
    private UIDraggable                     m_Right;

    private UINode							m_RightInnerNodeParent;

    private UINode							m_Header;
    private UIText							m_HeaderDynamicText;
    private int								m_HeaderRank;
    
    private UINode                          m_MyView;
    /// <summary>
    /// Scrolled distance after which the player bar may appear.
    /// </summary>
    private float                           m_MyViewOffset;
    /// <summary>
    /// Absolute top and bottom of the local player's row in the left content. CreateLeftItems sets
    /// them, or CreateMyView when the player has no rank.
    /// </summary>
    private float                           m_MyViewStartPos;
    private float                           m_MyViewEndPos;

    private UIImage                         m_Background;
    private List<UIImage>                   m_SeparatorBackgrounds = new List<UIImage>();

    public static UIWeeklyTournamentRatingOverall Create(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentInfo _Tournament)
    {
        UIWeeklyTournamentRatingOverall result = UITools.CreateObject<UIWeeklyTournamentRatingOverall>(_Group, _ID);
        result.Create(_Rect, _Tournament);
        return result;
    }

    /// <summary>
    /// Recomputed on every read, so AttachAttribute can repaint after the suffix changes.
    /// </summary>
    private Color32 BackgroundColor
    {
        get
        {
            return this.HasVipSuffix() ? new Color32(133, 17, 17, 255) : new Color32(82, 58, 112, 255);
        }
    }

    /// <summary>
    /// The background and loader are created at once. Everything else waits for the rating
    /// callback, because section heights depend on which places are listed.
    /// </summary>
    private void Create(Rect _Rect, WeeklyTournamentInfo _Tournament)
    {
        m_TnInfo = _Tournament;

        Create(_Rect);

        (m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("white_pattern"))).Color = BackgroundColor;

        UILoader loader = UILoader.Create(this, "loader", RectInLCS, string.Empty);

        m_TnInfo.GetRatingAsync(false, (WeeklyTournamentPlace[] top) =>
        {
            // The node may be removed before the rating arrives; building children on it then is
            // skipped.
            if (this.IsNULL())
            {
                return;
            }

            m_RightBlockWidth = 385;
            // The left block is one pixel wider than the remainder and the vertical separator
            // starts one pixel left of its edge, so the two overlap. For example, a width of 1280
            // gives a left block of 896 and puts the separator at x 895.
            m_LeftBlockWidth = (int)(RectInLCS.width - m_RightBlockWidth) + 1;

            UIImage.Create(this, "separator_hor_static", new Rect(m_LeftBlockWidth - 1, 0, 20, RectInLCS.height), UIRender.GetStyle("tournaments_rating_separator_hor_long"));

            // CreateRanksInfo has to run first: every later step reads m_Ranks, and CreateMyView
            // also needs the player position recorded while the left items are built.
            CreateRanksInfo(top);
            CreateLeftList(top);
            CreateRightInnerNodes();
            CreateRightList();
            CreateHeader();
            CreateMyView(top);
            
            if (loader.IsNotNULL())
            {
                loader.Remove();
            }
        });
    }

    /// <summary>
    /// Positions accumulate: each rank starts where the previous one ends on the same side.
    /// </summary>
    private void CreateRanksInfo(WeeklyTournamentPlace[] _Top)
    {
        for (int i = 0; i < m_TnInfo.Ranks.Length; ++i)
        {
            WeeklyTournamentRank rank = m_TnInfo.Ranks[i];
            // Where keeps the order of _Top, so previous[0] and the last element are the lowest
            // and highest listed places only if _Top is sorted by place.
            WeeklyTournamentPlace[] previous = _Top.Where(place => place.PlaceNumber >= rank.FirstPlace && place.PlaceNumber <= rank.LastPlace).ToArray();

            RankInfo rankInfo = new RankInfo();
            m_Ranks.Add(rankInfo);

            // For example, listed places 4, 7 and 9 give 9 - 4 + 1 = 6.
            rankInfo.PretendentsNumber = previous.Length == 0 ? 0 : (previous[previous.Length - 1].PlaceNumber - previous[0].PlaceNumber + 1);
            
            if (i == 0)
            {
                rankInfo.LeftPosStart = 0;
                rankInfo.RightPosStart = 0;
            }
            else
            {
                rankInfo.LeftPosStart = m_Ranks[i - 1].LeftPosEnd;
                rankInfo.RightPosStart = m_Ranks[i - 1].RightPosEnd;
            }

            rankInfo.LeftItems = CreateLeftItems(previous, rank, rankInfo.LeftPosStart, rankInfo.PretendentsNumber); // такой порядок из-за зависимости m_MyViewStartPos, m_MyViewEndPos
            rankInfo.LeftInnerHeight = rankInfo.LeftItems.Sum(x => x.Height);
            rankInfo.RightInnerHeight = GetRightContentHeight(rank);
            rankInfo.LeftHeight = Mathf.Max(rankInfo.LeftInnerHeight, rankInfo.RightInnerHeight);
            // For example, with a screen height of 600, a rank whose left side needs 2000 gets a
            // right section of min(2000, 720) = 720.
            rankInfo.RightHeight = Mathf.Min(rankInfo.LeftHeight, RectInLCS.height * RIGHT_CONTENT_MAX_HEIGHT_COEFF);

            float deltaRankHeight = rankInfo.LeftHeight - rankInfo.LeftInnerHeight;
            if (deltaRankHeight > 0)
            {
                rankInfo.LeftItems.Add(new LeftItemEmpty(deltaRankHeight));
            }

            rankInfo.LeftPosEnd = rankInfo.LeftPosStart + rankInfo.LeftHeight;
            rankInfo.RightPosEnd = rankInfo.RightPosStart + rankInfo.RightHeight;
            // Continuing that example, (720 - 600) / (2000 - 600) ≈ 0.086. The right side then
            // moves about 8.6 px for each 100 px the left side scrolls inside this rank.
            rankInfo.HeightDiffer = (rankInfo.RightHeight - RectInLCS.height) / (rankInfo.LeftHeight - RectInLCS.height);
            rankInfo.HeightDifferInverse = 1 / rankInfo.HeightDiffer;
        }
    }

    /// <summary>
    /// A drag on the left drives the right side. Header and bar follow the left offset, so they run
    /// after the sync.
    /// </summary>
    private void OnUpdateLeft(bool _Instant)
    {
        UpdateRightOffset();
        MoveRightInnerNodes();
        UpdateHeader();
        MoveMyView();
    }
    
    /// <summary>
    /// A drag on the right moves the left list first. MoveMyView and UpdateHeader then read the
    /// left offset that was just applied.
    /// </summary>
    private void OnUpdateRight(bool _Instant)
    {
        UpdateLeftOffset();
        MoveRightInnerNodes();
        UpdateHeader();
        MoveMyView();
    }
    
    /// <summary>
    /// Only the topmost rank that overlaps the viewport decides the offset, so the loop stops at
    /// the first match.
    /// </summary>
    private void UpdateLeftOffset()
    {
        float rightMovableOffsetY = m_Right.Movable.Offset.y;
        
        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            RankInfo rankInfo = m_Ranks[i];
            
            // The rank overlaps the viewport if its top is above the bottom edge and its bottom is
            // below the top edge.
            if (rankInfo.RightPosStart + rightMovableOffsetY < RectInLCS.height && rankInfo.RightPosEnd + rightMovableOffsetY > 0)
            {
                // мы находимся в видимом диапазоне ранга, вычисляем, сколько мы сдвинулись относительно правого содержимого и вычислим соответствующий сдвиг для левого содержимого
                float off = rankInfo.RightPosEnd + rightMovableOffsetY < RectInLCS.height ? 
                                rankInfo.RightPosEnd + rightMovableOffsetY - rankInfo.LeftPosEnd : 
                                (i == 0 && rankInfo.RightPosStart + rightMovableOffsetY > 0 ? rightMovableOffsetY : (rankInfo.RightPosStart + rightMovableOffsetY) * rankInfo.HeightDifferInverse - rankInfo.LeftPosStart);
                // UpdateOffset takes a change rather than a target, so the current left offset is
                // subtracted from the computed target.
                m_LeftObjectList.UpdateOffset(new Vector2(0.0f, off) - m_Left.Movable.Offset);
                break;
            }
        }
    }
    
    /// <summary>
    /// Mirror of UpdateLeftOffset. Once a rank's bottom is on screen, the two bottoms are kept at
    /// the same screen y. Otherwise the amount by which the left top has passed the top edge is
    /// scaled by HeightDiffer. For example, a left top at 1000 with offset -1700 is 700 past,
    /// giving a right target of -700 × 0.086 - RightPosStart.
    /// </summary>
    private void UpdateRightOffset()
    {
        float leftMovableOffsetY = m_Left.Movable.Offset.y;
        
        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            RankInfo rankInfo = m_Ranks[i];
            
            // Reads the left offset only once, before the loop, so every rank is tested against
            // the same value.
            if (rankInfo.LeftPosStart + leftMovableOffsetY < RectInLCS.height && rankInfo.LeftPosEnd + leftMovableOffsetY > 0)
            {
                // мы находимся в видимом диапазоне ранга, вычисляем, сколько мы сдвинулись относительно левого содержимого и вычислим соответствующий сдвиг для правого содержимого
                float off = rankInfo.LeftPosEnd + leftMovableOffsetY < RectInLCS.height ? 
                                rankInfo.LeftPosEnd + leftMovableOffsetY - rankInfo.RightPosEnd : 
                                (i == 0 && rankInfo.LeftPosStart + leftMovableOffsetY > 0 ? leftMovableOffsetY : (rankInfo.LeftPosStart + leftMovableOffsetY) * rankInfo.HeightDiffer - rankInfo.RightPosStart);
                // Passes the change from the current right offset, as the left sync does.
                m_Right.UpdateOffsetWithSpringTarget(new Vector2(0.0f, off) - m_Right.Movable.Offset, false);
                break;
            }
        }
    }

    /// <summary>
    /// The bar stays hidden unless the player's row lies far enough down the list to be worth a
    /// shortcut.
    /// </summary>
    private void CreateMyView(WeeklyTournamentPlace[] _Top)
    {
        WeeklyTournamentPlace myPlace = m_TnInfo.MyPlaceOverall;
        WeeklyTournamentRank myRank = m_TnInfo.MyRankOverall;
        
        // A player without a rank gets no bar in a finished tournament. In a running one, the bar
        // shows a hint instead of a jump button.
        if (myPlace == null || (myRank == null && m_TnInfo.IsPrevious))
        {
            return;
        }

        if (myRank == null)
        {
            // With no rank there is no row, so a range past the end of the content is used. This
            // keeps the bar from hiding itself because the row came into view.
            m_MyViewStartPos = m_Ranks[m_Ranks.Count - 1].LeftPosEnd + 1000f;
            m_MyViewEndPos = m_MyViewStartPos + 1000f;
        }

        // For example, a height of 600 and two configured screens give 1200. A row starting at 900
        // is then reachable without the bar, so none is made.
        m_MyViewOffset = Rect.height * RemoteConfig.TournamentRatingOverallSkipScreens;
        if (m_MyViewOffset > m_MyViewStartPos)
        {
            return;
        }
        
        m_MyView = UINode.Create(this, "me", new Rect(0, Rect.height - MY_VIEW_HEIGHT, Rect.width, MY_VIEW_HEIGHT));
        
        UIImage.Create(m_MyView, "background", new Rect(0, -12, m_MyView.RectInLCS.width, m_MyView.RectInLCS.height + 12), UIRender.GetStyle("tournaments_rating_myview_bg"));
        
        UIWeeklyTournamentPlace.Create(m_MyView, "place_content", 
            new Rect(0, 6, m_LeftBlockWidth, 53), 
            myPlace, myRank, new[] { LABEL_PLACE_WIDTH, m_LeftBlockWidth - 290, LABEL_POINTS_WIDTH, m_RightBlockWidth });

        if (myRank != null)
        {
            UIButton.Create(m_MyView, "jump_button", new Rect(m_MyView.RectInLCS.width - 200f, (m_MyView.RectInLCS.height - 40f) / 2f, LABEL_POINTS_WIDTH, 40), 
                Language.Get("DAILY_QUESTS_DIALOG_BUTTON_JUMP").ToUpperInvariant(), 
                UIRender.GetStyle("tournaments_rating_transparent_button"), () => MoveLeftToPos(m_MyViewStartPos));
        }
        else
        {
            UIText.Create(m_MyView, "tournament_appear_hint", new Rect(m_MyView.Rect.width - 400, (m_MyView.RectInLCS.height - 40) / 2, 350, 40), 
                Language.Get("TOURNAMENTS_WEEKLY_RATING_APPEAR_HINT").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_appear_hint"));
        }

        // Starts hidden; MoveMyView shows it once the list is scrolled far enough.
        m_MyView.gameObject.SetActive(false);
    }

    private void MoveMyView()
    {
        if (m_MyView.IsNULL())
        {
            return;
        }

        // Distance scrolled down from the top of the left content.
        float height = -m_Left.Movable.Offset.y;

        // The bar hides before the threshold. It also hides once the viewport's bottom reaches the
        // row's bottom edge, since the row itself is then on screen.
        if (height < m_MyViewOffset || height + RectInLCS.height >= m_MyViewEndPos)
        {
            m_MyView.gameObject.SetActive(false);
        }
        else
        {
            m_MyView.gameObject.SetActive(true);
            // The bar slides up over the first 68 px past the threshold. At 30 px past, it sits at
            // Rect.height - 30; from 68 px on, it rests fully visible.
            m_MyView.Offset = new Vector2(0, Rect.height - Mathf.Min(height - m_MyViewOffset, MY_VIEW_HEIGHT));
        }
    }

    /// <summary>
    /// Scrolls the left list so that _Position lands MY_VIEW_HEIGHT above the bottom edge, which is
    /// where the bar sits. Passes the change needed, not the target.
    /// </summary>
    private void MoveLeftToPos(float _Position)
    {
        m_Left.MoveBy(new Vector2(0, -_Position + Rect.height - MY_VIEW_HEIGHT) - m_Left.Movable.Offset, false);
    }

    private static string GetHeaderText(int _PretendentsNumber)
    {
        return Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_CATEGORY_TITLE"), new object[]{ _PretendentsNumber}).ToUpperInvariant();
    }
    
    /// <summary>
    /// The header is a fixed strip over both blocks. Its pretendents text follows the rank under
    /// it, while the other labels stay the same.
    /// </summary>
    private void CreateHeader()
    {
        m_Header = UINode.Create(this, "header", new Rect(0, 0, RectInLCS.width, SEP_HEIGHT));
        
        UIImage.Create(m_Header, "background", new Rect(0, 0, m_Header.RectInLCS.width, m_Header.RectInLCS.height + 12), UIRender.GetStyle("tournaments_rating_separator_ver_full"));
        
        UIText.Create(m_Header, "rewards",
            new Rect(m_LeftBlockWidth + LABEL_RIGHT_PLACES_HEIGHT, 0, LABEL_POINTS_WIDTH, SEP_HEIGHT), 
            Language.Get("DAILY_QUESTS_DIALOG_REWARD").ToUpperInvariant(),
            UIRender.GetStyle("tournaments_rating_separator_text"));
        
        UIText.Create(m_Header, "weekly_points", 
            new Rect(m_LeftBlockWidth - LABEL_POINTS_WIDTH, 0, LABEL_POINTS_WIDTH, SEP_HEIGHT), 
            Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_POINTS_LONG_TEXT"), new object[] { string.Empty }).ToUpperInvariant(), 
            UIRender.GetStyle("tournaments_rating_separator_text"));

        // Matches the text created below from rank 0, so ChangeHeaderRank does nothing until the
        // rank actually changes.
        m_HeaderRank = 0;
        m_HeaderDynamicText = UIText.Create(m_Header, "pretendents",
            new Rect(SEP_LABEL_PRETENDENTS_POS_X, 0, m_LeftBlockWidth - LABEL_POINTS_WIDTH - SEP_LABEL_PRETENDENTS_POS_X - LABEL_RIGHT_PLACES_HEIGHT, SEP_HEIGHT), 
            GetHeaderText(m_Ranks[0].PretendentsNumber),
            UIRender.GetStyle("tournaments_rating_separator_text"));
    }

    /// <summary>
    /// _Rank can be -1 when the first rank is still below the header. It is stored as is, but
    /// clamped to 0 for the lookup.
    /// </summary>
    private void ChangeHeaderRank(int _Rank)
    {
        if (m_HeaderRank != _Rank)
        {
            m_HeaderRank = _Rank;
            m_HeaderDynamicText.Text = GetHeaderText(m_Ranks[Mathf.Max(0, _Rank)].PretendentsNumber);
        }
    }
    
    /// <summary>
    /// The first rank whose top is at or below the header's bottom edge means the previous rank
    /// fills the header. A later rank whose separator is sliding under the header takes over at
    /// once. The last rank wins once its top has scrolled past.
    /// </summary>
    private void UpdateHeader()
    {
        float heightOff = m_Left.Movable.Offset.y;
        
        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            RankInfo rankInfo = m_Ranks[i];
            float rankPosStart = rankInfo.LeftPosStart + heightOff;
            
            if (rankPosStart >= SEP_HEIGHT)
            {
                ChangeHeaderRank(i - 1);
                break;
            }
            else
            {
                // && binds tighter than ||, so this is (a later rank's top is inside the header
                // strip) or (the last rank's top has passed the top edge).
                if (i > 0 && rankPosStart > 0 && rankPosStart < SEP_HEIGHT || rankPosStart <= 0 && i == m_Ranks.Count - 1)
                {
                    ChangeHeaderRank(i);
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// The right draggable holds only per-rank sections with their separators. Their positions and
    /// heights define the scroll extent, while the reward content lives in a separate parent.
    /// </summary>
    private void CreateRightList()
    {
        m_Right = UIDraggable.Create(this, "right_draggable", new Rect(Rect.width - m_RightBlockWidth, 0, m_RightBlockWidth, Rect.height), new Vector2(0, 1), false);
        
        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            UINode rankNode = UINode.Create(m_Right.Movable, string.Format("node_{0}", i), new Rect(0, m_Ranks[i].RightPosStart, m_RightBlockWidth, m_Ranks[i].RightHeight));
            UIImage.Create(rankNode, "separator_ver", new Rect(0, 0, m_RightBlockWidth, SEP_HEIGHT), UIRender.GetStyle("tournaments_rating_separator_ver_right"));
        }

        m_Right.OnUpdate += OnUpdateRight;
        // Runs after all rank nodes are added, so it applies with every section among the
        // children.
        m_Right.Movable.ApplyBoundChildRectToSelf();
    }

    /// <summary>
    /// Panels sit outside the draggable so MoveRightInnerNodes can pin each one to the top edge
    /// while its section scrolls. Their height is RightInnerHeight, not RightHeight.
    /// </summary>
    private void CreateRightInnerNodes()
    {
        m_RightInnerNodeParent = UINode.Create(this, "right_inner_node_parent", new Rect(Rect.width - m_RightBlockWidth, 0, m_RightBlockWidth, Rect.height));
        m_RightInnerNodeParent.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        
        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            m_Ranks[i].RightInnerNode = CreateRightInnerContent(m_RightInnerNodeParent, i.ToString(), 
                new Rect(0, m_Ranks[i].RightPosStart, m_RightBlockWidth, m_Ranks[i].RightInnerHeight), m_TnInfo.Ranks[i]);
        }
    }

    /// <summary>
    /// Must stay in step with CreateRightInnerContent. The 270 base covers up to two reward lines,
    /// each further line adds 30, and a wrapped places line adds 30. For example, a cup, chips and
    /// gold with LastPlace 150 give 270 + 30 + 30 = 330.
    /// </summary>
    private float GetRightContentHeight(WeeklyTournamentRank _Rank)
    {
        int linesCount = 0;
        
        if (_Rank.RewardCupId != 0)
        {
            ++linesCount;
        }
        
        if (_Rank.RewardChips != 0)
        {
            ++linesCount;
        }

        if (_Rank.RewardGold != 0)
        {
            ++linesCount;
        }

        if (!string.IsNullOrEmpty(_Rank.RewardProperty))
        {
            ++linesCount;
        }
        
        return 270 + Mathf.Max(0, (linesCount - 2) * LABEL_RIGHT_PLACES_HEIGHT) + (MakePlacesLineBreak(_Rank) ? LABEL_RIGHT_PLACES_HEIGHT : 0);
    }

    /// <summary>
    /// Lays labels out top-down with posY. Each reward line is added only if that reward is set, in
    /// the same order and conditions GetRightContentHeight counts.
    /// </summary>
    private UINode CreateRightInnerContent(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentRank _Rank)
    {
        UINode result = UINode.Create(_Group, "rank", _Rect);
        result.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        
        UIImage separatorBackgroundHor = UIImage.Create(result, "separator_hor_background", new Rect(0, 50, 20, result.RectInLCS.height - 50), UIRender.GetStyle("white_pattern"));
        separatorBackgroundHor.Color = BackgroundColor;
        // Tracked so AttachAttribute can repaint it when BackgroundColor changes.
        m_SeparatorBackgrounds.Add(separatorBackgroundHor);
        
        UIImage.Create(result, "separator_hor", new Rect(0, 50, 20, result.RectInLCS.height - 50), UIRender.GetStyle("tournaments_rating_separator_hor"));

        UIWebImage.Create(result, "icon", new Rect(m_RightBlockWidth - 218, 55, 218, 218), _Rank.GetIcon(), false, _ScaleMode:UIScaleMode.ScaleToFit);
        
        float labelsWidth = m_RightBlockWidth - 218 - LABEL_RIGHT_PLACES_HEIGHT;
        
        UIText.Create(result, "name", 
            new Rect(LABEL_RIGHT_PLACES_HEIGHT, 61, labelsWidth, 40), 
            Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_RANK_NUMBER_TEXT"), new object[]{ Utility.ToRoman(_Rank.Number) }).ToUpperInvariant(),
            UIRender.GetStyle("tournaments_rating_category_name"));
        
        // A single-place rank shows one number, and a wider rank shows a formatted range.
        string placesStr = _Rank.FirstPlace == _Rank.LastPlace ? Utility.ToDisplayCurrencyString(_Rank.FirstPlace, false, false, true) :
            Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_PLACES_COUNT_RANGE"), 
                new object[] { Utility.ToDisplayCurrencyString(_Rank.FirstPlace, false, false, true),
                                Utility.ToDisplayCurrencyString(_Rank.LastPlace, false, false, true) });
        bool newLine = MakePlacesLineBreak(_Rank);
        
        float posY = 103f;
        // The title is dimmed by a font tag. When places stay inline, the argument closes that
        // tag, adds the places in white, and reopens a tag so the template's closing tag still
        // pairs.
        UIText.Create(result, "places",
            new Rect(LABEL_RIGHT_PLACES_HEIGHT, posY, labelsWidth, LABEL_RIGHT_PLACES_HEIGHT), 
            Utility.StringFormat("<font color=\"#FFFFFF80\">" + Language.Get("TOURNAMENTS_WEEKLY_PLACES_COUNT_TITLE") + "</font>", 
            
            new object[] { 
                newLine ? string.Empty : ("</font><font color=\"#FFFFFFFF\">" + placesStr + "</font>" + "<font color=\"#FFFFFFFF\">")
            }).ToUpperInvariant(),
            UIRender.GetStyle("tournaments_rating_category_places"));

        if (newLine)
        {
            posY += LABEL_RIGHT_PLACES_HEIGHT;
            
            UIText.Create(result, "places", new Rect(LABEL_RIGHT_PLACES_HEIGHT, posY, labelsWidth, LABEL_RIGHT_PLACES_HEIGHT), 
                placesStr, UIRender.GetStyle("tournaments_rating_category_places"));
        }

        posY += LABEL_RIGHT_PLACES_HEIGHT + 17;
        UIText.Create(result, "reward_title", new Rect(LABEL_RIGHT_PLACES_HEIGHT, posY, labelsWidth, LABEL_RIGHT_PLACES_HEIGHT),
            Language.Get("DAILY_QUESTS_DIALOG_REWARD").ToUpperInvariant(),
            UIRender.GetStyle("tournaments_rating_category_reward_title"));

        posY += LABEL_RIGHT_PLACES_HEIGHT + 5;
        if (_Rank.RewardCupId != 0)
        {
            CupInfo info = CupManager.instance.GetCupInfo(_Rank.RewardCupId);
            // An unknown cup id shows an empty label, while the line is still counted in the
            // height.
            string cupName = info != null ? info.Title : string.Empty;
            
            UILabel.Create(result, "reward_cup", new Rect(LABEL_RIGHT_PLACES_HEIGHT, posY, 160, LABEL_RIGHT_PLACES_HEIGHT), 
                cupName.ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_category_reward_cup"));
            posY += LABEL_RIGHT_PLACES_HEIGHT;
        }

        if (_Rank.RewardChips != 0)
        {
            UILabel.Create(result, "reward_chips", new Rect(LABEL_RIGHT_PLACES_HEIGHT, posY, 160, LABEL_RIGHT_PLACES_HEIGHT),
                Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_CHIPS_COUNT"),
                new object[]{ Utility.ToDisplayCurrencyString(_Rank.RewardChips, false, false, true, true)}).ToUpperInvariant(),
                                 UIRender.GetStyle("tournaments_rating_category_reward_chips"));
            posY += LABEL_RIGHT_PLACES_HEIGHT;
        }
        
        if (_Rank.RewardGold != 0)
        {
            UILabel.Create(result, "reward_gold", new Rect(LABEL_RIGHT_PLACES_HEIGHT, posY, 160, LABEL_RIGHT_PLACES_HEIGHT),
                Utility.StringFormat(Language.Get("SHOP_COINS_PRICE"),
                                     new object[]{ _Rank.RewardGold}).ToUpperInvariant(),
                                     UIRender.GetStyle("tournaments_rating_category_reward_gold"));
            posY += LABEL_RIGHT_PLACES_HEIGHT;
        }
        
        if (!string.IsNullOrEmpty(_Rank.RewardProperty))
        {
            ShopItem rewardGift = ShopManager.instance.GetItemByTypeID(_Rank.RewardProperty);
            if (rewardGift != null)
            {
                UILabel.Create(result, "reward_gift", new Rect(LABEL_RIGHT_PLACES_HEIGHT, posY, 200, LABEL_RIGHT_PLACES_HEIGHT),
                               rewardGift.Name.ToUpperInvariant(),
                               UIRender.GetStyle("tournaments_rating_category_reward_gift"));
            }
        }
        
        return result;
    }

    /// <summary>
    /// Each visible panel sits at its section top while that top is on screen. After that it stays
    /// pinned at y 0 until the section's bottom rises above the panel's height, then scrolls off
    /// with it. For example, with an inner height of 300: posEnd 500 gives 0, and posEnd 100 gives
    /// -200.
    /// </summary>
    private void MoveRightInnerNodes()
    {
        float heightOff = m_Right.Movable.Offset.y;
        
        for (int i = 0; i < m_Ranks.Count; ++i)
        {
            RankInfo rankInfo = m_Ranks[i];
            float posStart = rankInfo.RightPosStart + heightOff;
            float posEnd = rankInfo.RightPosEnd + heightOff;

            // Panels of sections fully outside the viewport are deactivated rather than moved.
            bool isHidden = posStart >= RectInLCS.height || posEnd <= 0;
            rankInfo.RightInnerNode.gameObject.SetActive(!isHidden);
            if (isHidden)
            {
                continue;
            }

            rankInfo.RightInnerNode.Offset = new Vector2(0, posStart >= 0 ? posStart : Mathf.Min(0, posEnd - rankInfo.RightInnerHeight));
        }
    }
    
    /// <summary>
    /// Place numbers above 99 get their own line in the panel and an extra line of height.
    /// </summary>
    private bool MakePlacesLineBreak(WeeklyTournamentRank _Rank)
    {
        return _Rank.LastPlace > 99;
    }

    /// <summary>
    /// The query delegate ignores its query and returns every rank's left items in rank order. Item
    /// positions therefore match the offsets computed in CreateRanksInfo.
    /// </summary>
    private void CreateLeftList(WeeklyTournamentPlace[] _Top)
    {
        m_LeftObjectList = UIObjectsList.Create(this, "left_draggable", new Rect(0, 0, m_LeftBlockWidth, RectInLCS.height),
            (string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response) => {
		        ArrayList result = new ArrayList();

                        foreach (RankInfo rankInfo in m_Ranks)
                        {
                            result.AddRange(rankInfo.LeftItems);
                        }
                
                        if(_Response != null)
                            _Response(result, _QueryID, _Reset);
                
		        return;
		},
            (UINode _Group, string _ObjectStyle, object _Item, int _Index) => {
                        LeftItem item = _Item as LeftItem;
                        // Passes zero height; each item object sets its own height from its model.
                        return item != null ? item.Create(_Group, new Rect(0, 0, m_LeftBlockWidth, 0)) : null;
		});

        m_Left = m_LeftObjectList.Draggable;
        m_Left.Movable.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        m_Left.OnUpdate += OnUpdateLeft;

        // Runs the query once so the list fills with all items.
        m_LeftObjectList.SearchAgainUsingLastQuery();
    }

    /// <summary>
    /// Builds the rank's left-row models, whose heights are known before any UI exists. When it
    /// meets the local account, it records that row's absolute top and bottom.
    /// </summary>
    private List<LeftItem> CreateLeftItems(WeeklyTournamentPlace[] _Places, WeeklyTournamentRank _Rank, float _RankStartPos, int _PretendentsNumber)
    {
        List<LeftItem> result = new List<LeftItem>();
        result.Add(new LeftItemHeader(_PretendentsNumber));

        if (_Places.Length == 0)
        {
            result.Add(new LeftItemRankEmpty());
        }
        else
        {
            // Seeded with the place before the tier's first place, so a gap before the first listed
            // player also gets a skip label. Example: tier 1 to 10 with first listed place 4 gives "3 more".
            int previousPlaceNumber = _Rank.FirstPlace - 1;
            for (int i = 0; i < _Places.Length; ++i)
            {
                WeeklyTournamentPlace place = _Places[i];
                // Between listed places 4 and 7, for example, this gives 2, and a label for 2
                // skipped players is inserted.
                int skippedCount = place.PlaceNumber - previousPlaceNumber - 1;
                if (skippedCount > 0)
                {
                    result.Add(new LeftItemLabelMore(skippedCount));
                }

                LeftItemPlace placeItem = new LeftItemPlace(_Rank, place);
                if (place.Player.IsAccount)
                {
                    // The sum is taken before placeItem is added, so it covers only the rows
                    // above. Adding the rank's start gives the row's top.
                    m_MyViewStartPos = _RankStartPos + result.Sum(x => x.Height);
                    m_MyViewEndPos = m_MyViewStartPos + placeItem.Height;
                }

                result.Add(placeItem);
                previousPlaceNumber = _Places[i].PlaceNumber;
            }
        }

        return result;
    }

    /// <summary>
    /// Model for one left row: Height is used for layout before Create builds the view on demand.
    /// </summary>
    private interface LeftItem
    {
        float Height { get; }
        UIObjectsListItem Create(UINode _Group, Rect _Rect);
    }
    
    private class LeftItemHeader : LeftItem
    {
        private int m_PretendentsNumber;

        public LeftItemHeader(int _PretendentsNumber)
        {
            m_PretendentsNumber = _PretendentsNumber;
        }

        public float Height
        {
            get
            {
                return UIObjectLeftItemHeader.Height;
            }
        }
        
        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            UIObjectLeftItemHeader result = UITools.CreateObject<UIObjectLeftItemHeader>(_Group, "header");
            
            result.Create(_Rect, m_PretendentsNumber);
            
            return result;
        }
    }
    
    private class UIObjectLeftItemHeader : UIObjectsListItem
    {
        public static float Height { get { return SEP_HEIGHT; } }
        
        public void Create(Rect _Rect, int _PretendentsNumber)
        {
            Create(new Rect(0, 0, _Rect.width, Height));
            
            UIImage.Create(this, "separator_ver", RectInLCS, UIRender.GetStyle("tournaments_rating_separator_ver_left"));
            
            UIText.Create(this, "pretendents", 
                new Rect(SEP_LABEL_PRETENDENTS_POS_X, 0, _Rect.width - LABEL_POINTS_WIDTH - SEP_LABEL_PRETENDENTS_POS_X - LABEL_RIGHT_PLACES_HEIGHT, RectInLCS.height), 
                GetHeaderText(_PretendentsNumber), UIRender.GetStyle("tournaments_rating_separator_text"));
        }
    }

    private class LeftItemPlace : LeftItem
    {
        private WeeklyTournamentPlace m_Place;
        private WeeklyTournamentRank m_Rank;

        public LeftItemPlace(WeeklyTournamentRank _Rank, WeeklyTournamentPlace _Place)
        {
            m_Rank = _Rank;
            m_Place = _Place;
        }

        public float Height
        {
            get
            {
                return UIObjectLeftItemPlace.GetHeightByRank(m_Rank);
            }
        }

        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            UIObjectLeftItemPlace result = UITools.CreateObject<UIObjectLeftItemPlace>(_Group, "place");

            result.Create(_Rect, m_Rank, m_Place);

            return result;
        }
    }

    /// <summary>
    /// Rows of rank number 1 are 292 tall and show a larger, vertically centred place content.
    /// Other rows are MY_VIEW_HEIGHT tall, matching the player bar. A null rank gives 0.
    /// </summary>
    private class UIObjectLeftItemPlace : UIObjectsListItem
    {
        public static float GetHeightByRank(WeeklyTournamentRank _Rank)
        {
            if (_Rank == null)
            {
                return 0;
            }
            
            return _Rank.Number == 1 ? 292 : MY_VIEW_HEIGHT;
        }

        public void Create(Rect _Rect, WeeklyTournamentRank _Rank, WeeklyTournamentPlace _Place)
        {
            float height = GetHeightByRank(_Rank);

            Create(new Rect(0, 0, _Rect.width, height));
        
            UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle(_Place.Player.IsAccount ? "tournaments_rating_background_me" : "tournaments_rating_background_player"));
            
            // For example, a width of 896 gives min(120, 896 - 423) = 120. That content sits at
            // (292 - 120) / 2 = 86 from the top.
            float iconSize = Mathf.Min(120, _Rect.width - 110 - LABEL_POINTS_WIDTH - 133);
            UIWeeklyTournamentPlace.Create(this, "place_content",
                _Rank.Number == 1 ? new Rect(0, (height - iconSize) / 2, _Rect.width, iconSize) : new RectOffset(0, 0, 6, 9).Remove(RectInLCS),
                _Place, _Rank, new[] { LABEL_PLACE_WIDTH, _Rect.width - LABEL_PLACE_WIDTH - LABEL_POINTS_WIDTH, LABEL_POINTS_WIDTH }, false);
        }
    }

    private class LeftItemLabelMore : LeftItem
    {
        private int m_MoreCount;
        
        public LeftItemLabelMore(int _MoreCount)
        {
            m_MoreCount = _MoreCount;
        }
        
        public float Height
        {
            get
            {
                return UIObjectLeftItemLabelMore.Height;
            }
        }
        
        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            UIObjectLeftItemLabelMore result = UITools.CreateObject<UIObjectLeftItemLabelMore>(_Group, "label_more");
            
            result.Create(_Rect, m_MoreCount);
            
            return result;
        }
    }
    
    private class UIObjectLeftItemLabelMore : UIObjectsListItem
    {
        public static float Height { get { return 52; } }
        
        public void Create(Rect _Rect, int _MoreCount)
        {
            Create(new Rect(0, 0, _Rect.width, Height));
            
            UILabel.Create(this, "block_skip", RectInLCS,
                Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_SKIP_TEXT"), new object[] { _MoreCount }),
                UIRender.GetStyle("tournaments_rating_background_skip"));
        }
    }
    
    /// <summary>
    /// Spacer that pads a rank's left side to LeftHeight, so the left section is never shorter than
    /// its reward panel.
    /// </summary>
    private class LeftItemEmpty : LeftItem
    {
        private float m_Height;
        
        public LeftItemEmpty(float _Height)
        {
            m_Height = _Height;
        }
        
        public float Height
        {
            get
            {
                return m_Height;
            }
        }
        
        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            UIObjectLeftItemEmpty result = UITools.CreateObject<UIObjectLeftItemEmpty>(_Group, "empty");
            
            result.Create(_Rect, m_Height);
            
            return result;
        }
    }
    
    private class UIObjectLeftItemEmpty : UIObjectsListItem
    {
        public void Create(Rect _Rect, float _Height)
        {
            Create(new Rect(0, 0, _Rect.width, _Height));
        }
    }
    
    /// <summary>
    /// Placeholder for a rank with no listed players, with a fixed height of 280 and text inset 30
    /// on every side.
    /// </summary>
    private class LeftItemRankEmpty : LeftItem
    {
        public float Height
        {
            get
            {
                return UIObjectLeftItemRankEmpty.Height;
            }
        }

        public UIObjectsListItem Create(UINode _Group, Rect _Rect)
        {
            UIObjectLeftItemRankEmpty result = UITools.CreateObject<UIObjectLeftItemRankEmpty>(_Group, "empty_rank");

            result.Create(_Rect);

            return result;
        }
    }

    private class UIObjectLeftItemRankEmpty : UIObjectsListItem
    {
        public static float Height { get { return 280; } }

        public override void Create(Rect _Rect)
        {
            base.Create(new Rect(0, 0, _Rect.width, Height));
        
            UIText.Create(this, "empty_rank_text", new RectOffset(30, 30, 30, 30).Remove(RectInLCS), Language.Get("TOURNAMENTS_WEEKLY_RATING_RANK_EMPTY"),
                UIRender.GetStyle("tournaments_rating_rank_empty"));
        }
    }

    /// <summary>
    /// BackgroundColor depends on the suffix, so attaching UIAttributeForceSuffix repaints the
    /// background and each tracked separator background. Before the rating arrives, the separator
    /// list is still empty.
    /// </summary>
    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);
        
        if (_Attribute is UIAttributeForceSuffix)
        {
            // The null checks skip images that were never created or have already been removed.
            if (m_Background.IsNotNULL())
            {
                m_Background.Color = BackgroundColor;
            }

            foreach (UIImage separatorBackground in m_SeparatorBackgrounds)
            {
                if (separatorBackground.IsNotNULL())
                {
                    separatorBackground.Color = BackgroundColor;
                }
            }
        }
    }
}
