/*
 * Builds one poker-table card for a lobby list. The card has a table drawn in two halves, chairs,
 * player avatars, buy-in and speed or stakes labels, and a play/view button. Create lays out every
 * node once and sorts the animated ones into four lists; Update then fades or scales each list in
 * its own time window as m_Phase climbs to m_AllAnimTime. Assigning TableInfo or calling
 * EnableCtrls runs UpdateView, which refreshes labels, chairs, avatars and the button's text,
 * action and style. Pro tables get a separate stakes node that pops in scale and scrolls its
 * digits each time GetScale() reaches PHASE_END_C. The button's DoPlay or DoView hands the table
 * to TableManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class UIPokerTableView : UIBaseTableView
{
    /// <summary>
    /// Width of each avatar slot rectangle and side length of the avatar square, in layout units
    /// before ScaleRect or Scale is applied.
    /// </summary>
    private const float AVATAR_SIZE = 76.0f;
    private const float POKER_HEIGHT = 329.0f;
    private const float POKER_WIDTH = 588.0f;

    /// <summary>
    /// Each START/END pair is a window in seconds of m_Phase: A fades the labels over 0–0.1, B the
    /// double-tap hint over 0.1–0.2, B1 the avatar groups over 0.2–0.4 and C the play button over
    /// 0.5–0.9. UpdateAnimations uses the same numbers as literals, so change both places together.
    /// </summary>
    private const float PHASE_START_A = 0.0f;
    private const float PHASE_END_A = 0.1f;

    private const float PHASE_START_B = 0.1f;
    private const float PHASE_END_B = 0.2f;

    private const float PHASE_START_B1 = 0.2f;
    private const float PHASE_END_B1 = 0.4f;

    private const float PHASE_START_C = 0.5f;
    private const float PHASE_END_C = 0.9f;

    /// <summary>
    /// Used as the floor of every local phase, so alpha and scale never reach exactly zero. It is
    /// also the stakes animation's start value, because a stakes phase of 0 means idle.
    /// </summary>
    private const float PHASE_START_D0 = 0.01f;
    private const float PHASE_END_D0 = 0.5f;

    private const float NUMBER_COUNTER_LEN = 0.3f;
    private const float NUMBER_COUNTER_DELAY = 0.1f;

    /// <summary>
    /// Maps player order to avatar slot: player k sits in slot nineSeatsIndices[k]. UpdateView does
    /// the reverse lookup, so slot 4 finds index 1 and shows Players[1].
    /// </summary>
    private readonly int[] nineSeatsIndices = new int[9]
    {
        0,
        4,
        8,
        2,
        6,
        1,
        7,
        3,
        5
    };

    /// <summary>
    /// The five-seat layout uses only slots 0, 4, 8, 2 and 6. These are the even slots, whose
    /// chairs go into m_MainSeats in Create, so the extra chairs can be hidden without leaving an
    /// avatar on a hidden chair.
    /// </summary>
    private readonly int[] fiveSeatsIndices = new int[5]
    {
        0,
        4,
        8,
        2,
        6
    };

    /// <summary>
    /// Nodes faded or scaled by UpdateAnimations, one list per phase window. Create fills them and
    /// nothing removes from them.
    /// </summary>
    private List<UINode> m_AnimListA = new List<UINode>();
    private List<UINode> m_AnimListB = new List<UINode>();
    private List<UINode> m_AnimListB1 = new List<UINode>();
    private List<UINode> m_AnimListC = new List<UINode>();
    /// <summary>
    /// Centre point and size of each of the nine avatar slots, relative to the table centre and in
    /// chair order. CreatePlayers turns them into top-left rectangles.
    /// </summary>
    private Rect[] m_PlayerRects;
    private List<UIImage> m_Avatars = new List<UIImage>();
    private List<UIImage> m_MainSeats = new List<UIImage>();
    private List<UIImage> m_MoreSeats = new List<UIImage>();
    private List<UIPlayerNick> m_PlayerNicks = new List<UIPlayerNick>();
    private List<UIPlayerAvatar> m_PlayerAvatars = new List<UIPlayerAvatar>();
    private List<UIText> m_PlayerAmounts = new List<UIText>();
    private UIText m_SpeedLabel;
    private UIText m_StakesLabel;
    private UIText m_BuyinLabel;
    private UIButton m_PlayButton;
    /// <summary>
    /// Total intro length; Update stops advancing m_Phase once it reaches this, the end of window
    /// C.
    /// </summary>
    private float m_AllAnimTime = PHASE_END_C;
    /// <summary>
    /// 0 means the stakes animation is idle or reset; values from 0.01 up to 1 mean it is running;
    /// 1 means finished until GetScale() drops below PHASE_END_C again.
    /// </summary>
    private float m_StakesPhase;
    private UINode m_StakesNode;

    /// <summary>
    /// Compact number suffix strings; ChangeCounter cycles one-character ones during the stakes
    /// animation.
    /// </summary>
    readonly string[] m_Prefixes = Utility.GetCurrentCompactStringPrefixes();

    /// <summary>
    /// Play art when CanPlay is true, view art otherwise, with the HD variant picked by
    /// AppConfig.IS_HD.
    /// </summary>
    private UIStyle ButtonStyle
    {
        get
        {
            if (CanPlay)
                return UIRender.GetStyle("lobby_play_pokertable_button" + (AppConfig.IS_HD ? "_hd" : string.Empty));

            return UIRender.GetStyle("lobby_view_pokertable_button" + (AppConfig.IS_HD ? "_hd" : string.Empty));
        }
    }

    /// <summary>
    /// Every assignment refreshes the view. Create reads TableInfo, so the static Create assigns it
    /// first, while the node lists are still empty and UpdateView only touches what exists.
    /// </summary>
    public override TableInfo TableInfo
    {
        get
        {
            return base.TableInfo;
        }
        set
        {
            base.TableInfo = value;
            this.UpdateView();
        }
    }

    /// <summary>
    /// VIP and Pro tables share the VIP art for the left half; the right half and the chairs below
    /// follow the same rule.
    /// </summary>
    private UIStyle TableStyleLeft
    {
        get
        {
            string stdName;
            if(this.TableInfo.IsVip || this.TableInfo.IsPro)
            {
                stdName = AppConfig.IS_HD ? "lobby_table_poker_left_vip_hd" : "lobby_table_poker_left_vip";
            }
            else
            {
                stdName = AppConfig.IS_HD ? "lobby_table_poker_left_hd" : "lobby_table_poker_left";
            }

            return UIRender.GetStyle(stdName);
        }
    }

    private UIStyle TableStyleRight
    {
        get
        {
            string stdName;
            if (this.TableInfo.IsVip || this.TableInfo.IsPro)
            {
                stdName = AppConfig.IS_HD ? "lobby_table_poker_right_vip_hd" : "lobby_table_poker_right_vip";
            }
            else
            {
                stdName = AppConfig.IS_HD ? "lobby_table_poker_right_hd" : "lobby_table_poker_right";
            }

            return UIRender.GetStyle(stdName);
        }
    }

    private UIStyle ChairStyle
    {
        get
        {
            string stdName;
            if (this.TableInfo.IsVip || this.TableInfo.IsPro)
            {
                stdName = AppConfig.IS_HD ? "lobby_table_poker_chair_vip_hd" : "lobby_table_poker_chair_vip";
            }
            else
            {
                stdName = AppConfig.IS_HD ? "lobby_table_poker_chair_hd" : "lobby_table_poker_chair";
            }

            return UIRender.GetStyle(stdName);
        }
    }

    /// <summary>
    /// False for unavailable tables and for tournament tables whose desk type is below
    /// NoneShootout; true otherwise. DoPlay uses the same threshold to pick the shootout path.
    /// </summary>
    private bool CanPlay
    {
        get
        {
            if (!this.TableInfo.Available)
                return false;

            if (this.TableInfo is PokerTournamentTableInfo)
            {
                var tournamentTableInfo = this.TableInfo as PokerTournamentTableInfo;
                var type = (TournamentDeskType)tournamentTableInfo.TournamentDeskType;
                if(type < TournamentDeskType.NoneShootout)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// TableInfo must be set before the instance Create, which reads IsPro and the styles that
    /// depend on it.
    /// </summary>
    public static UIPokerTableView Create(
        UINode _Group,
        string _ID,
        float _MaxTableWidth,
        float _MaxTableHeight,
        UILobbyController.UISettings _Settings,
        UIDraggable _List,
        UILobbyController _Controller,
        TableInfo _TableInfo)
    {
        UIPokerTableView uiPokerTableView = UITools.CreateObject<UIPokerTableView>(_Group, _ID);
        uiPokerTableView.TableInfo = _TableInfo;
        uiPokerTableView.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);
        return uiPokerTableView;
    }

    /// <summary>
    /// m_Phase advances by frame time and is clamped to m_AllAnimTime, so the intro animations stop
    /// updating once they finish or while the card is disabled. The stakes animation is checked
    /// every frame regardless.
    /// </summary>
    private void Update()
    {
        if(this.m_Enabled && (double) this.m_Phase < (double) this.m_AllAnimTime)
        {
            this.m_Phase = Mathf.Clamp(this.m_Phase + Time.deltaTime, 0.0f, this.m_AllAnimTime);
            this.UpdateAnimations();
        }
        this.UpdateStakesAnimation();
    }

    /// <summary>
    /// Update does not call UpdateAnimations while disabled, so this direct call is what hides or
    /// shows the animated nodes right after the enabled state changes.
    /// </summary>
    public override void EnableCtrls(bool _Enable, float _Phase = 0.01f)
    {
        base.EnableCtrls(_Enable, _Phase);
        this.UpdateView();
        this.UpdateAnimations();
    }

    /// <summary>
    /// Example at m_Phase 0.3: f1 = 3 and f2 = 2 both clamp to 1, f3 = (0.3 − 0.2) / 0.2 = 0.5, and
    /// f4 = −0.5 clamps to 0.01. Labels and hint are fully visible, avatars are at half size and
    /// the button is nearly transparent.
    /// </summary>
    private void UpdateAnimations()
    {
        float f1 = this.CalculateLocalPhase(0.0f, 0.1f);
        float f2 = this.CalculateLocalPhase(0.1f, 0.2f);
        float f3 = this.CalculateLocalPhase(0.2f, 0.4f);
        float f4 = this.CalculateLocalPhase(0.5f, 0.9f);

        foreach (UINode mAnimListA in m_AnimListA)
        {
            mAnimListA.gameObject.SetActive(m_Enabled);
            mAnimListA.Color = new Color(1f, 1f, 1f, f1);
        }

        foreach (UINode mAnimListB in m_AnimListB)
        {
            mAnimListB.gameObject.SetActive(m_Enabled);
            mAnimListB.Color = new Color(1f, 1f, 1f, f2);
        }

        foreach (UINode mAnimListB1 in m_AnimListB1)
        {
            mAnimListB1.gameObject.SetActive(m_Enabled);
            mAnimListB1.Color = new Color(1f, 1f, 1f, f3);
            // Avatar groups also grow from 0.01 to full size along with their fade.
            mAnimListB1.transform.localScale = new Vector3(f3, f3, 1f);
        }

        foreach (UINode mAnimListC in m_AnimListC)
        {
            mAnimListC.gameObject.SetActive(m_Enabled);
            mAnimListC.Color = new Color(1f, 1f, 1f, f4);
        }
    }

    /// <summary>
    /// Only Pro tables create m_StakesNode, so for other tables this returns at once.
    /// </summary>
    private void UpdateStakesAnimation()
    {
        if (!ExtensionUINode.IsNotNULL(m_StakesNode))
            return;

        float s = GetScale();
        // Dropping below PHASE_END_C resets the phase, so the pop replays the next time the scale
        // reaches it. Starting at 0.01 rather than 0 marks the animation as running.
        if (s < PHASE_END_C)
            m_StakesPhase = 0.0f;
        else if (m_StakesPhase == 0.0f && s >= PHASE_END_C)
            m_StakesPhase = PHASE_START_D0;

        if (m_StakesPhase > 0.0f && m_StakesPhase < 1.0f)
        {
            m_StakesPhase = Mathf.Clamp(m_StakesPhase + Time.deltaTime, PHASE_START_D0, 1.0f);
            var info = TableInfo as PokerTableInfo;

            if (info != null)
            {
                // Scale ramps from 1 up to 1.15 over the first 0.1 of the phase and back down over
                // 0.9–1.0. At phase 0.05 it is 1.075, at 0.5 it is 1.15, at 0.95 it is 1.075 and
                // at 1 it is 1.
                float localScale = 1f + 0.15f * (Mathf.Clamp01(m_StakesPhase / 0.1f) - Mathf.Clamp01((m_StakesPhase - PHASE_END_C) / 0.1f));
                // Digit-scroll progress: 0 at the start and 1 from phase 0.51 onward. At phase
                // 0.26 it is 0.25 / 0.5 = 0.5.
                float p = Mathf.Clamp01((m_StakesPhase - PHASE_START_D0) / PHASE_END_D0);

                m_StakesNode.transform.localScale = new Vector3(localScale, localScale, 1f);
                // The real min–max strings are rebuilt each frame and scrambled by p. At p = 1
                // every digit shift comes to 10, so the final text shows the true values.
                m_StakesLabel.Text = GetStakesText(ChangeCounter(Utility.TwoBetsString((long)info.MinBet, (long)info.MaxBet), p));
                m_BuyinLabel.Text = GetBuyInText(ChangeCounter(Utility.TwoBetsString(info.Buyin.MinBuyin, info.Buyin.MaxBuyin), p));
            }
        }
    }

    /// <summary>
    /// Rewrites the string one character at a time. Each digit moves forward by 2·floor(5·phase),
    /// modulo 10, giving shifts of 0, 2, 4, 6, 8 and finally 10 (no change). A one-character prefix
    /// found in m_Prefixes is rotated through the list instead. Other characters stay as they are.
    /// </summary>
    private string ChangeCounter(string _Str, float _Phase)
    {
        for (int i = 0 ; i < _Str.Length; i++)
        {
            float phs = _Phase;
            string symbolStr = _Str.Substring(i, 1);
            int symbol = 0;

            if (Int32.TryParse(symbolStr, out symbol))
            {
                // Example at phase 0.45: floor(2.25) = 2, so each digit moves by 4 and "15"
                // becomes "59".
                symbol = (symbol + (int)(phs * 5f) * 2) % 10;
                // The string is rebuilt around position i with the new digit in place of the old
                // one.
                _Str = (i > 0 ? _Str.Substring(0, i) : string.Empty) + symbol +
                       (i < _Str.Length - 1 ? _Str.Substring(i + 1, _Str.Length - 1 - i) : string.Empty);
            }
            else if (Array.Exists(m_Prefixes, r => r.Equals(symbolStr)))
            {
                int prefixIdx = 0;
                for (int j = 0; j < m_Prefixes.Length; j++)
                {
                    if (m_Prefixes[j] == symbolStr)
                    {
                        prefixIdx = j;
                        break;
                    }
                }

                // Rotation is floor(0.99·phase·(n+1)) places for n prefixes. At phase 1 and n = 4,
                // floor(4.95) = 4, which brings the prefix back to its own index. For small prefix
                // lists the rotation at phase 1 is always a multiple of n.
                symbol = ((int)(0.99f * phs * (m_Prefixes.Length + 1)) + prefixIdx) % m_Prefixes.Length;
                _Str = (i > 0 ? _Str.Substring(0, i) : string.Empty) + m_Prefixes[symbol] +
                       (i < _Str.Length - 1 ? _Str.Substring(i + 1, _Str.Length - 1 - i) : string.Empty);
            }
        }
        return _Str;
    }

    /// <summary>
    /// Maps m_Phase into the window's own 0–1 progress, clamped to [0.01, 1]. With window 0.2–0.4
    /// and m_Phase 0.25 the result is 0.25.
    /// </summary>
    private float CalculateLocalPhase(float _MinValue, float _MaxValue)
    {
        float d = _MaxValue - _MinValue;
        float local_p = (this.m_Phase - _MinValue) / d;
        local_p = Mathf.Clamp(local_p, PHASE_START_D0, 1.0f);

        return local_p;
    }

    protected override void Create(
        float _MaxTableWidth,
        float _MaxTableHeight,
        UILobbyController.UISettings _Settings,
        UIDraggable _List,
        UILobbyController _Controller)
    {
        base.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        // Vertical offset shared by the table rectangle, the label anchor and the avatar
        // rectangles; it is negative in HD.
        float k = AppConfig.IS_HD ? -8 : 10;

        // Outside HD the top is ceil(0.5·(118 + 20)) = 69; in HD it is 0.5·(118 − 16) = 51. The
        // "table" group sits at this rectangle's centre, so chairs and table halves are placed
        // relative to the table centre.
        Rect rect = this.ScaleRect(new Rect(Mathf.Ceil(6f), Mathf.Ceil(0.5f * (118f + 2f*k)), 588f, 329f));
        UINode group = UINode.Create(Origin, "table", new Rect(rect.center.x, rect.center.y, 0f, 0f));

        // Places one chair at an offset from the table centre, turned by the given angle in
        // degrees. A null list means the chair is never toggled.
        Action<List<UIImage>, float, float, float> chair_func = (_Seats, _X, _Y, _Angle) =>
            {
                var chair = UIImage.Create(group, "chair", new Rect(_X, _Y, 0f, 0f), ChairStyle);
                chair.transform.localRotation = Quaternion.Euler(0f, 0f, _Angle);
                if (_Seats != null) _Seats.Add(chair);
            };
        
        // HD chair offsets shrink to 0.67 and shift down by 2.
        float scale = (AppConfig.IS_HD) ? 0.67f : 1f;
        float yAddMoved = (AppConfig.IS_HD) ? 2 : 0;

        // Calls alternate main/more in the same order as m_PlayerRects, so main seats land on
        // slots 0, 2, 4, 6 and 8, matching fiveSeatsIndices.
        chair_func(m_MainSeats, 107f * scale, -123f * scale + yAddMoved, -175);
        chair_func(m_MoreSeats, 220f * scale, -83f * scale + yAddMoved, -136);
        chair_func(m_MainSeats, 247f * scale,  33f * scale + yAddMoved, -78);
        chair_func(m_MoreSeats, 154f * scale, 115f * scale + yAddMoved, -15);
        chair_func(m_MainSeats,   0f * scale, 125f * scale + yAddMoved,  0);
        chair_func(m_MoreSeats, -154f * scale,115f * scale + yAddMoved, 15);
        chair_func(m_MainSeats, -247f * scale, 33f * scale + yAddMoved, 78);
        chair_func(m_MoreSeats, -220f * scale,-83f * scale + yAddMoved, 136);
        chair_func(m_MainSeats, -107f * scale,-123f * scale + yAddMoved, 175);

        // A rectangle the size of the table, centred on the group origin and moved down 17; the
        // halves and logo are placed from its centre.
        var innerRect = this.ScaleRect(new Rect(-rect.width * 0.5f, -rect.height * 0.5f, rect.width, rect.height));
        innerRect.y += 17f;

        // The left half ends at the centre and the right half starts there. Both are centred
        // vertically using the left sprite's height.
        UIImage.Create(group, "lobby_poker_table_left",  new Rect(innerRect.center.x - TableStyleLeft.SpriteSize.width,
                                                                  innerRect.center.y - TableStyleLeft.SpriteSize.height * 0.5f, 
                                                                  TableStyleLeft.SpriteSize.width, 
                                                                  TableStyleLeft.SpriteSize.height), 
                                                                  TableStyleLeft);
        UIImage.Create(group, "lobby_poker_table_right", new Rect(innerRect.center.x, 
                                                                  innerRect.center.y - TableStyleLeft.SpriteSize.height * 0.5f, 
                                                                  TableStyleRight.SpriteSize.width, 
                                                                  TableStyleRight.SpriteSize.height), 
                                                                  TableStyleRight);
        // Pro tables carry no logo.
        if (!this.TableInfo.IsPro)
        {
            UIStyle style = AppConfig.IS_HD ?
                            UIRender.GetStyle("lobby_table_poker_logo_hd") :
                            UIRender.GetStyle("lobby_table_poker_logo");

            UIImage.Create(group, "lobby_poker_table_logo", innerRect, style);
        }

        // Anchor for the labels, using the same vertical derivation as the table rectangle; VIP
        // and Pro tables move the labels down 2 more.
        Vector2 example_pos = new Vector2(11f, 0.5f * (118.0f + 2*k));
        float yPlus = (TableInfo.IsVip || this.TableInfo.IsPro) ? 2 : 0; //Extra level of poker table VIP

        // Pro labels share one node whose origin is the scale pivot for the pop in
        // UpdateStakesAnimation. The buy-in row sits above the origin and the stakes row below it.
        // They are in no animation list, and m_SpeedLabel stays null here.
        if (this.TableInfo.IsPro)
        {
            m_StakesNode = UINode.Create(this.Origin, "scale", this.ScaleRect(new Rect(
                example_pos.x + 150.0f + 140.0f,
                example_pos.y + 111.0f + 17f + yPlus + 39f,
                0.0f, 0.0f)));

            UIImage buyinBg = UIImage.Create(m_StakesNode, "buyin.bg", this.ScaleRect(new Rect(
               -140f,
               -39f,
               280.0f, 36.0f
            )), AppConfig.IS_HD ?
                      UIRender.GetStyle("lobby_poker_table_label_background_hd") :
                      UIRender.GetStyle("lobby_poker_table_label_background"));

            m_BuyinLabel = UIText.Create(m_StakesNode, "buyin", this.ScaleRect(new Rect(
                 -139f, -37f, 280.0f, 32.0f)), string.Empty, UIRender.GetStyle("lobby_poker_table_buyin_pro"));
            

            UIImage speedBg = UIImage.Create(m_StakesNode, "speed.bg", this.ScaleRect(new Rect(
               -140f,
               3f,
               280.0f,
               36.0f
            )), AppConfig.IS_HD ?
                      UIRender.GetStyle("lobby_poker_table_label_background_hd") :
                      UIRender.GetStyle("lobby_poker_table_label_background"));

            m_StakesLabel = UIText.Create(m_StakesNode, "speed", this.ScaleRect(new Rect(
                -139f, 5f, 280f, 32f)), string.Empty, UIRender.GetStyle("lobby_poker_table_stakes_pro"));
        }
        else
        {
            // Standard tables: the buy-in and speed labels and their backgrounds fade in during
            // window A, and the double-tap hint fades in during window B.
            UIImage image1 = UIImage.Create(this.Origin, "buyin.bg", this.ScaleRect(new Rect(
                example_pos.x + 158.0f,
                example_pos.y + 111.0f + yPlus,
                120.0f, 28.0f
            )), AppConfig.IS_HD ?
                      UIRender.GetStyle("lobby_poker_table_label_background_hd") :
                      UIRender.GetStyle("lobby_poker_table_label_background"));

            this.m_BuyinLabel = UIText.Create(this.Origin, "buyin", this.ScaleRect(new Rect(
                example_pos.x + 159.0f, example_pos.y + 113.0f + yPlus, 120.0f, 25.0f)), string.Empty, UIRender.GetStyle("lobby_poker_table_buyin"));
            this.m_AnimListA.Add(image1);
            this.m_AnimListA.Add(this.m_BuyinLabel);

            UIImage image2 = UIImage.Create(this.Origin, "speed.bg", this.ScaleRect(new Rect(
                example_pos.x + 293f,
                example_pos.y + 111.0f + yPlus,
                120f,
                28f
            )), AppConfig.IS_HD ?
                      UIRender.GetStyle("lobby_poker_table_label_background_hd") :
                      UIRender.GetStyle("lobby_poker_table_label_background"));

            this.m_SpeedLabel = UIText.Create(this.Origin, "speed", this.ScaleRect(new Rect(
                example_pos.x + 294f, example_pos.y + 113.0f + yPlus, 120f, 25f)), string.Empty, UIRender.GetStyle("lobby_poker_table_speed"));
            this.m_AnimListA.Add(m_SpeedLabel);
            this.m_AnimListA.Add(image2);

            var interRect = new Rect(
               example_pos.x + 136f, example_pos.y + ((AppConfig.IS_HD) ? 200 : 194), 
               300f, 45f);

            var doubletap = UIText.Create(Origin, "doubletap", ScaleRect(interRect),
                Language.Get("LOBBY_POKER_TABLE_DOUBLETAP"), UIRender.GetStyle("lobby_poker_table_doubletap"));
            m_AnimListB.Add(doubletap);
        }

        var avatarHeight = 130;
        if (!AppConfig.IS_HD)
        {
            // Slot centres are relative to the table centre and shifted by k like the table; the
            // HD set is spread wider and given its own small offsets.
            m_PlayerRects = new[]
                { 
                  new Rect(109,   k - 142, AVATAR_SIZE, avatarHeight), new Rect(235,   k -  96, AVATAR_SIZE, avatarHeight), new Rect(267,  k + 40, AVATAR_SIZE, avatarHeight),
                  new Rect(159,   k + 138, AVATAR_SIZE, avatarHeight), new Rect(0,     k + 148, AVATAR_SIZE, avatarHeight), new Rect(-159, k + 138, AVATAR_SIZE, avatarHeight),
                  new Rect(-267,  k + 40,  AVATAR_SIZE, avatarHeight), new Rect(-235,  k -  96, AVATAR_SIZE, avatarHeight), new Rect(-109, k - 142, AVATAR_SIZE, avatarHeight) 
                };
        }
        else
        {
            m_PlayerRects = new[]
                { 
                  new Rect(114,   k - 142 - 8, AVATAR_SIZE, avatarHeight), 
                  new Rect(250,   k -  96 - 7, AVATAR_SIZE, avatarHeight), 
                  new Rect(288.5f,k + 40 + 3,  AVATAR_SIZE, avatarHeight),
                  new Rect(170.5f,k + 138 + 9, AVATAR_SIZE, avatarHeight), 
                  new Rect(0,     k + 148 + 9, AVATAR_SIZE, avatarHeight), 
                  new Rect(-170.5f,k + 138 + 9,AVATAR_SIZE, avatarHeight),
                  new Rect(-288.5f,k + 40 + 3, AVATAR_SIZE, avatarHeight), 
                  new Rect(-250,  k -  96 - 7, AVATAR_SIZE, avatarHeight), 
                  new Rect(-114,  k - 142 - 8, AVATAR_SIZE, avatarHeight) 
                };
        }

        // Must run after m_PlayerRects is filled, since CreatePlayers makes one avatar group per
        // rectangle.
        CreatePlayers();

        // Transparent button over the whole card that calls TapToTable; in HD its area is enlarged
        // by 25.
        UIButton.Create(Origin, "lobby_poker_table", (AppConfig.IS_HD) ? Utility.ExpandRect(base.Origin.RectInLCS, 25) : base.Origin.RectInLCS, string.Empty, UIStyle.none, new Action(this.TapToTable), null);

        CreateButtons();

        // Pro labels get their text right away; other tables get label text from UpdateView while
        // enabled.
        if(this.TableInfo.IsPro)
            UpdateLebels(this.TableInfo as PokerTableInfo);
    }

    /// <summary>
    /// Each label is null-checked because Pro tables have no speed label and other tables have no
    /// stakes label. The Pro buy-in goes through the localized template; otherwise the plain
    /// upper-case text is used.
    /// </summary>
    private void UpdateLebels(PokerTableInfo _Info)
    {
        if (_Info == null)
            return;

        if (ExtensionUINode.IsNotNULL(m_SpeedLabel))
        {
            this.m_SpeedLabel.Text = _Info.SpeedToString().ToUpperInvariant();
        }
        if (ExtensionUINode.IsNotNULL(m_StakesLabel))
        {
            m_StakesLabel.Text = GetStakesText(_Info.BlindsToString());
        }
        if (ExtensionUINode.IsNotNULL(m_BuyinLabel))
        {
            if (this.TableInfo.IsPro)
            {
                m_BuyinLabel.Text = GetBuyInText(_Info.Buyin.ToString().ToUpperInvariant());
            }
            else
            {
                m_BuyinLabel.Text = _Info.Buyin.ToString().ToUpperInvariant();
            }
        }
    }

    /// <summary>
    /// The localized template takes the value plus two colour strings, passed in this order.
    /// </summary>
    string GetBuyInText(string _Value)
    {
        return Language.Format("LOBBY_POKER_TABLE_PRO_BUYINS", 
            new object[]{_Value, "#FFFFFF7F", "#FFFFFFFF"});
    }

    string GetStakesText(string _Value)
    {
        return Language.Format("LOBBY_POKER_TABLE_PRO_STAKES",
            new object[] { _Value, "#FFFFFF7F", "#FFFFFFFF" });
    }

    /// <summary>
    /// Shows the extra chairs only for nine-place tables. While enabled it also refreshes the
    /// labels and the button, then assigns players to avatar slots.
    /// </summary>
    private void UpdateView()
    {
        var _pti = this.TableInfo as PokerTableInfo;
        if (_pti == null) return;

        foreach (var _Seat in m_MoreSeats) _Seat.gameObject.SetActive((_pti as PokerTableInfo).Places == 9);

        if (Enabled)
        {
            UpdateLebels(_pti as PokerTableInfo);
            
            if (ExtensionUINode.IsNotNULL(m_PlayButton))
            {
                // Without poker in AppConfig.GAMES_ID the button always observes, whatever CanPlay
                // says.
                if (AppConfig.GAMES_ID.Contains(GameID.POKER))
                {
                    if (this.CanPlay)
                    {
                        m_PlayButton.Text   = Language.Get("LOBBY_PLAY_BUTTON").ToUpperInvariant();
                        m_PlayButton.Action = DoPlay;
                    }
                    else
                    {
                        m_PlayButton.Text   = Language.Get("LOBBY_VIEW_BUTTON").ToUpperInvariant();
                        m_PlayButton.Action = DoView;
                    }
                }
                else
                {
                    m_PlayButton.Text = Language.Get("LOBBY_VIEW_BUTTON").ToUpperInvariant();
                    m_PlayButton.Action = DoView;
                }
                m_PlayButton.Style = ButtonStyle;
            }
        }

        // A place count other than 5 or 9 leaves the array empty, so every slot is hidden.
        int[] indices = new int[0];
        if (_pti.Places == 5) indices = fiveSeatsIndices;
        if (_pti.Places == 9) indices = nineSeatsIndices;

        for (int i = 0; i < m_Avatars.Count; i++)
        {
            // Reverse lookup from slot to player index. With 5 places and 3 players, slot 8 gets
            // index 2 and shows Players[2]; slot 2 gets index 3, which is not below 3, so it stays
            // hidden; slot 1 is absent and gives −1.
            int index = Array.FindIndex(indices, obj => obj == i);

            bool hasPlayer = index >= 0 && index < _pti.Players.Length;

            // Placeholder images follow seat occupancy even when disabled; the live avatar, nick
            // and amount only show while enabled.
            m_Avatars[i].gameObject.SetActive(hasPlayer);
            m_PlayerAvatars[i].gameObject.SetActive(Enabled && hasPlayer);
            m_PlayerNicks[i].gameObject.SetActive(Enabled && hasPlayer);
            m_PlayerAmounts[i].gameObject.SetActive(Enabled && hasPlayer);

            if (Enabled && hasPlayer)
            {
                m_PlayerAvatars[i].Player = _pti.Players[index];
                m_PlayerNicks[i].Player = _pti.Players[index];

                m_PlayerAmounts[i].Text = "$" + Utility.CashToCompactString(_pti.Players[index].DAmount);
            }
        }
    }

    /// <summary>
    /// Two groups sit at the card centre, one for placeholder images and one for per-slot nodes.
    /// Each slot node holds avatar, nick and amount, and goes into list B1 so the three scale in
    /// together. m_Avatars, m_PlayerAvatars, m_PlayerNicks and m_PlayerAmounts end up index-aligned
    /// with m_PlayerRects.
    /// </summary>
    private void CreatePlayers()
    {
        UINode fullNode = UINode.Create(Origin, "default_avatars", new Rect(RectInLCS.width * 0.5f, RectInLCS.height * 0.5f, 0f, 0f));
        fullNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        UINode uiNode2 = UINode.Create(Origin, "avatars_group", new Rect(RectInLCS.width * 0.5f, RectInLCS.height * 0.5f, 0f, 0f));
        uiNode2.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        foreach (Rect playerRect in m_PlayerRects)
        {
            // Converts the stored centre point into a top-left rectangle.
            Rect layout_avatar = new Rect(playerRect.x - 0.5f * playerRect.width, playerRect.y - 0.5f * playerRect.height, playerRect.width, playerRect.height);

            Rect rect1 = ScaleRect(layout_avatar);

            UIStyle style_avatar = (AppConfig.IS_HD) ? UIRender.GetStyle("lobby_mini_avatar_hd") : UIRender.GetStyle("lobby_mini_avatar");
            float size = style_avatar.SpriteSize.width;
            // The placeholder is a square with the sprite's width times Scale, centred on the
            // slot.
            this.m_Avatars.Add(UIImage.Create(fullNode, "avatar.empty", new Rect(rect1.center.x - 0.5f * size * Scale, rect1.center.y - 0.5f * size * Scale, size * Scale, size * Scale), this.AvatarStyle));

            UINode uiNode3 = UINode.Create(uiNode2, "avatar", new Rect(rect1.center.x, rect1.center.y, 0.0f, 0.0f));
            uiNode3.OptimizeStrategy = UIOptimizeStrategy.Parallel;
            // Band height for the nick and amount texts.
            float num = 27f * Scale;
            // The nick band sits just above the avatar square, and the amount band starts half an
            // avatar below the slot centre.
            Rect _rect1 = new Rect(-rect1.width * 0.5f, -rect1.height * 0.5f + num, AVATAR_SIZE * Scale, AVATAR_SIZE * Scale);
            Rect _rect2 = new Rect(-rect1.width * 0.5f, -76f * Scale * 0.5f - num, AVATAR_SIZE * Scale, num);
            Rect _rect3 = new Rect(-rect1.width * 0.5f, AVATAR_SIZE * Scale * 0.5f, AVATAR_SIZE * Scale, num);

            m_PlayerAvatars.Add(UIPlayerAvatar.Create(uiNode3, "opponent_avatar", _rect1, null ));
            m_PlayerNicks.Add(UIPlayerNick.Create(uiNode3, "opponent_name", _rect2, null, UIRender.GetStyle("lobby_opponent_label"), false, 8));
            m_PlayerAmounts.Add(UIText.Create(uiNode3, "opponent_cash", _rect3, string.Empty, UIRender.GetStyle("lobby_opponent_amount")));
            m_AnimListB1.Add(uiNode3);
        }
    }

    /// <summary>
    /// Size and position come from the play-button art even when the table can only be viewed;
    /// UpdateView later swaps the style through ButtonStyle. The button is horizontally centred on
    /// x = 300.
    /// </summary>
    private void CreateButtons()
    {
        string name = "lobby_play_pokertable_button" + (!AppConfig.IS_HD ? string.Empty : "_hd");
        UIStyle s = UIRender.GetStyle(name);

        Rect rect1 = new Rect(300f - s.SpriteSize.width * 0.5f, Origin.RectInLCS.yMin + 7f + ((AppConfig.IS_HD) ? -10 : 10),
            s.SpriteSize.width, s.SpriteSize.height);
        m_PlayButton = UIButton.Create(Origin, "playButton", ScaleRect(rect1), string.Empty, s);

        if (this.TableInfo.IsPro)
        {
            UIStyle gems = UIRender.GetStyle("lobby_play_pokertable_button_crown");
            // Pro tables get a crown image on top of the button.
            UIImage.Create(m_PlayButton, "crown", this.ScaleRect(new Rect(0, 18, rect1.width, gems.SpriteSize.height)), gems);
        }

        m_AnimListC.Add(m_PlayButton);
    }

    protected override void DoPlay()
    {
        if (!Enabled) return;

        //Launch tournament
        if(TableInfo is PokerTournamentTableInfo)
        {
            var tournament = (TableInfo as PokerTournamentTableInfo);
            var type = (TournamentDeskType)tournament.TournamentDeskType;

            // Shootout desk types first go through PlayShootoutTournament with the type value
            // minus 2, and join the table in its callback. Lower types fall through to the direct
            // Play call.
            if (type >= TournamentDeskType.NoneShootout)
            {
                PokerTableLoader.PlayShootoutTournament((int)type - 2, () =>
                {
                    TableManager.instance.Play(this.TableInfo, this.Controller.Return, 
                        new ExternalApp.Location?(ExternalApp.Location.TABLES), false);
                }, null);
                return;
            }
        }

        TableManager.instance.Play(this.TableInfo, this.Controller.Return, 
            new ExternalApp.Location?(ExternalApp.Location.TABLES), false);

    }

    /// <summary>
    /// Ignored while disabled, like DoPlay; otherwise asks TableManager to observe the table and
    /// return to the TABLES location.
    /// </summary>
    protected override void DoView()
    {
        if (!Enabled) return;
        TableManager.instance.Observe(this.TableInfo, this.Controller.Return, new ExternalApp.Location?(ExternalApp.Location.TABLES), false);
    }
}
