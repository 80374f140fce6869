/*
 * Fills a notification dialog for the shootout tournament: the overridden properties give the base
 * class builders for a yellow banner, the inner content and a balance text line, and no button
 * builder. The inner content puts a description of the final round's top award over a horizontally
 * draggable area with two pages side by side: three round columns with awards, status text and
 * play buttons, and a table of place awards per round. A corner button flips between the pages and
 * is rebuilt whenever a drag finishes, so its icon matches the page shown. The pages read
 * TournamentManager's shootout desk types, indexing three of them and five awards each.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class UIShootout : UIDialogNotificationContent
{
    private const float BG_WIDTH = 777;
    private const float BG_POS_Y = 77;

    private UINode m_Root;
    private UIDraggable m_Drag;

    private UINode m_Page1;
    private UINode m_Page2;

    private UINode m_HelpButton;

    /// <summary>
    /// The banner lambda uses this node as parent, with the yellow colour and the upper-cased
    /// shootout caption.
    /// </summary>
    protected override Action<Rect> CreateBannerNode
    {
        get
        {
            return (Rect _Rect) =>
            {
                CreateBanner(this, _Rect, GetBannerColor(), GetTitle());
            };
        }
    }

    protected override Func<Rect, Rect> CreateInnerContentNode
    {
        get
        {
            return CreateInnerFrameContent;
        }
    }

    protected override Func<Rect, Rect> CreateTextsNode
    {
        get
        {
            return CreateTexts;
        }
    }

    protected override Func<Rect, Rect> CreateButtonsNode
    {
        get
        {
            return null;
        }
    }

    protected override RectOffset ContentOffset
    {
        get
        {
            // Insets the content by 8 on the left and right, with none vertically.
            return new RectOffset(8, 8, 0, 0);
        }
    }

    //----------------------------------------------------------------------

    private UIDialogNotificationContent.BannerColor GetBannerColor()
    {
        return UIDialogNotificationContent.BannerColor.Yellow;
    }

    private string GetTitle()
    {
        return Language.Get("TOURNAMENTS_SHOOT_CAPTION").ToUpperInvariant();
    }

    private Rect CreateInnerFrameContent(Rect _Rect)
    {
        // The height is fixed at 425 because the layout below ends with the page dots at 401 + 20
        // = 421.
        _Rect.height = 425.0f;
        m_Root = UINode.Create(parent: this, id: "inner_frame", rect: _Rect, storeRectUpdater: false);

        UIUtils.CreateInnerFrame(m_Root, m_Root.RectInLCS, null, false);

        Rect rootRect = m_Root.RectInLCS;
        // This left edge centres the 777-wide column on the root; a root centred at 400 gives 400
        // − 388.5 = 11.5.
        var c = rootRect.center.x - BG_WIDTH / 2.0f;

        // The backgrounds stack downward from bg.yMax: top at 77–167, middle at 169–199 and bottom
        // at 201–401.
        Rect bg = new Rect(c, BG_POS_Y, BG_WIDTH, 90.0f);
        UIStyle bgTopStyle = UIRender.GetStyle("background_transparent_top");
        UIImage.Create(m_Root, "top", bg, bgTopStyle, false);
        UIImage.Create(m_Root, "middle", new Rect(c, bg.yMax + 2.0f, BG_WIDTH, 30.0f), UIRender.GetStyle("background_transparent_middle"), false);
        UIImage.Create(m_Root, "bottom", new Rect(c, bg.yMax + 34.0f, BG_WIDTH, 200.0f), UIRender.GetStyle("background_transparent_bottom"), false);

        // The description shows the first-place award of the last desk type, that is, the final
        // round's winner prize.
        var reward = TournamentManager.instance.ShootoutTournamentDeskTypes[TournamentManager.instance.ShootoutTournamentDeskTypes.Length - 1].PlaceAward[0];
        string descriptionText = Utility.StringFormat(Language.Get("TOURNAMENTS_SHOOT_DESCRIPTION"), new object[] { Utility.ToDisplayCurrencyString(reward, false, false, true, true) }).ToUpperInvariant();

        UIText.Create(parent: m_Root, id: "description", box: bg, title: descriptionText, style: UIRender.GetStyle("shootout_description"));

        var drgX = c;

        // The draggable is created inline and passed to the page dots; it spans y 169–401 over the
        // middle and bottom backgrounds, with the dots just below it.
        UIPageDots.Create(m_Root, "drag_dots", new Rect(drgX, 401.0f, BG_WIDTH, 20.0f), m_Drag = UIDraggable.Create(m_Root, "drag_content", new Rect(drgX, 169, BG_WIDTH, 232.0f), new Vector2(1, 0), true));
        m_Drag.EnableAttribute(UIAttributeClipping.ID, true);

        m_Page1 = CreateFirstPage(m_Drag, new Rect(0.0f, 0.0f, BG_WIDTH, 232.0f));
        // Page 2 sits 30 past page 1's right edge, at x 807 in the movable's own coordinates.
        m_Page2 = CreateSecondPage(m_Drag, new Rect(BG_WIDTH + 30.0f, 0.0f, BG_WIDTH, 232.0f));

        // The movable is widened to 2 × 777 + 30 = 1584 so that both pages lie inside it.
        m_Drag.Movable.Rect = new Rect(0.0f, 0.0f, 2.0f * BG_WIDTH + 30.0f, 232.0f);
        m_Drag.OnFinish += OnDragFinish;

        // This call must come after m_Drag and both pages are set, because the help button's icon
        // logic compares m_Drag.Target with m_Page1 and m_Page2.
        CreateHelpButton();

        return _Rect;
    }

    private UINode CreateFirstPage(UIDraggable _Draggable, Rect _Rect)
    {
        UINode page = UINode.Create(_Draggable.Movable, "page1", _Rect, false);

        page.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        var drops = TournamentManager.instance.ShootoutTournamentDeskTypes;

        var round = GetCurrentRound();

        var XStats = new List<float>();
        XStats.Add(127.0f);
        // The three column centres are 127, the page centre 388.5 and 777 − 127 = 650.
        XStats.Add(page.RectInLCS.center.x);
        XStats.Add(page.RectInLCS.width - 127.0f);

        // Column width is the smaller of twice the left centre and the gap between centres:
        // min(254, 261.5) = 254, so the columns start at 0, 261.5 and 523.
        float w = Mathf.Min(XStats[0] * 2, XStats[1] - XStats[0]);

        var w2 = w / 2.0f;

        var descriptionX = new List<float>() { XStats[0] - w2, XStats[1] - w2, XStats[2] - w2 };

        var descriptionWithCofStyle = UIRender.GetStyle("shootout_row_round_yellow");

        for (int i = 0; i < 3; i++)
        {
            UIText.Create(parent: page,
                id: string.Format("column_caption_{0}", i),
                box: new Rect(descriptionX[i], 0, w, 30.0f),
                title: Utility.StringFormat(Language.Get("TOURNAMENTS_SHOOT_ROUND"), new object[] { (i + 1) }).ToUpperInvariant(),
                style: descriptionWithCofStyle);
        }

        var bountyDescriptionStyle = UIRender.GetStyle("shootout_row_white");
        var gets = Language.Get("TOURNAMENTS_SHOOT_WINNER_GETS").ToUpperInvariant();

        for (int i = 0; i < 3; i++)
        {
            UIText.Create(parent: page,
                id: string.Format("winner_gets_{0}", i),
                box: new Rect(descriptionX[i], 45, w, 30.0f),
                title: gets,
                style: bountyDescriptionStyle).Alpha = 0.8f;
        }

        var bountyValueStyle = UIRender.GetStyle("shootout_row_white");

        for (int i = 0; i < 3; i++)
        {
            // Each column's winner award comes from desk types 0–2 in order.
            UIText.Create(parent: page,
                id: string.Format("value_{0}", i),
                box: new Rect(descriptionX[i], 80, w, 30.0f),
                title: TournamentManager.instance.ShootoutTournamentDeskTypes[i].PlaceAwardText(0),
                style: bountyValueStyle);
        }

        for (int inc = 0; inc < 3; inc++)
        {
            var i = inc + 1;

            string roundText = null;
            UIStyle roundStyle = null;

            // Status compares the 1-based round i with the player's current round. Earlier rounds
            // show passed, and later rounds show their own description with that desk's gold
            // buy-in. The current round shows round 1's buy-in text, or for rounds 2 and 3 the
            // OFFERWALL_STORE_PAGE_TITLE text. With round 2 the columns read: passed, store title,
            // round 3 description.
            if (i < round)
            {
                roundText = "✓ " + Language.Get("TOURNAMENTS_SHOOT_PASSED");
                roundStyle = UIRender.GetStyle("shootout_round_completed");
            }
            else if (i > round)
            {
                roundText = Utility.StringFormat(Language.Get(Utility.StringFormat("TOURNAMENTS_SHOOT_ROUND_{0}_DESC", new object[] { i })), new object[] { drops[inc].GoldByuin });
                roundStyle = UIRender.GetStyle("shootout_round_descr");
            }
            else
            {
                if (i == 1)
                {
                    roundText = Utility.StringFormat(Language.Get("TOURNAMENTS_SHOOT_ROUND_1_DESC"),
                        new object[] { Utility.ToDisplayCurrencyString(TournamentManager.instance.ShootoutTournamentDeskTypes[0].TournamentBuyIn, true, false, false, true) });
                    roundStyle = UIRender.GetStyle("shootout_round_descr");
                }
                else
                {
                    roundText = Language.Get("OFFERWALL_STORE_PAGE_TITLE");
                    roundStyle = UIRender.GetStyle("shootout_round_descr");
                }
            }

            roundText = roundText.ToUpperInvariant();

            UIText.Create(parent: page,
                id: string.Format("round_descr_{0}", inc),
                box: new Rect(descriptionX[inc], 182, w, 40.0f),
                title: roundText,
                style: roundStyle);
        }

        var buttonWidth = 190.0f;
        var b = buttonWidth / 2.0f;

        for (int inc = 0; inc < 3; inc++)
        {
            var i = inc + 1;

            UIStyle style = null;

            // Button style follows the same split: disabled for passed rounds, attention for later
            // ones and positive for the current one.
            if (i < round)
            {
                style = ExtensionButtonType.ToStyle(UIContentButton.ButtonType.DisabledRadial);
            }
            else if (i > round)
            {
                style = ExtensionButtonType.ToStyle(UIContentButton.ButtonType.AttentionRadial);
            }
            else
            {
                style = ExtensionButtonType.ToStyle(UIContentButton.ButtonType.PositiveRadial);
            }

            // Buttons are 190 wide and centred on the column centres; i is declared inside the
            // loop, so each click handler captures its own round number.
            var button = UIButton.Create(page, "button_play_" + inc, new Rect(XStats[inc] - b, 122.0f, buttonWidth, 45.0f), true, true,
                    false, Utility.StringFormat(Language.Get(Utility.StringFormat("TOURNAMENTS_SHOOT_ROUND_{0}", new object[] { i })), new object[] { (i) }).ToUpperInvariant(), style, new Action(() =>
                    {
                        // The click passes PlayShootoutTournament the round, a callback that calls
                        // it again with only the round, and m_Close.
                        PokerTableLoader.PlayShootoutTournament(i, () =>
                    {
                        PokerTableLoader.PlayShootoutTournament(i);
                    }, m_Close);

                    }), UIButtonHoverModificator.AppearingEffect
                    );


            // Buttons of passed rounds ignore events, so only the current and later rounds can be
            // started.
            if (i < round)
            {
                button.IgnoreEvents = true;
            }
        }

        return page;
    }

    private UINode CreateSecondPage(UIDraggable _Draggable, Rect _Rect)
    {
        UINode page = UINode.Create(_Draggable.Movable, "page2", _Rect, false);
        page.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        var drops = TournamentManager.instance.ShootoutTournamentDeskTypes;

        var e = 30.0f;
        // Cells are 182 wide; the first column starts at 30 and an extra 30 gap follows it, giving
        // x = 30, 242, 424 and 606, each text 160 wide.
        var cellWidth = e + 152.0f;

        var XStats = new List<float>(4);
        XStats.Add(30.0f);
        XStats.Add(XStats[0] + cellWidth + e);
        XStats.Add(XStats[1] + cellWidth);
        XStats.Add(XStats[2] + cellWidth);

        var textWhite = UIRender.GetStyle("shootout_row_white_page2");

        UIText.Create(parent: page,
            id: "column_caption_" + 0,
            box: new Rect(XStats[0], 00, 160, 30.0f),
            title: Language.Get("TOURNAMENTS_PLACE_WINNER").ToUpperInvariant(),
            style: textWhite).Alpha = 0.7f;

        var textYellow = UIRender.GetStyle("shootout_row_round_yellow_page2");

        for (int i = 1; i <= 3; i++)
        {
            UIText.Create(parent: page,
                id: "column_caption_" + i,
                box: new Rect(XStats[i], 00, 160, 30.0f),
                title: Utility.StringFormat(Language.Get("TOURNAMENTS_SHOOT_ROUND"), new object[] { i }).ToUpperInvariant(),
                style: textYellow);
        }

        var yStats = new List<float>(5);
        // Row tops are 42, 79, 116, 153 and 190: each step is a 30 row plus a 7 gap.
        yStats.Add(42);
        for (int i = 0; i != 4; ++i)
        {
            yStats.Add(yStats[i] + 30 + 7); // ала grid-gap-y
        }

        for (int i = 0; i < 5; ++i)
        {
            UIText.Create(parent: page,
                id: string.Format("column_0_row_{0}", i),
                box: new Rect(XStats[0], yStats[i], 160, 30.0f),
                title: Utility.StringFormat(Language.Get("TOURNAMENTS_PLACE"), new object[] { (i + 1) }).ToUpperInvariant(),
                style: textWhite).Alpha = 0.7f;

            for (int k = 0; k < 3; ++k)
            {
                // Negative awards are shown as 0; each drops[k].PlaceAward needs at least five
                // entries, one per place.
                UIText.Create(parent: page,
                    id: string.Format("column_{0}_row_{1}", k + 1, i),
                    box: new Rect(XStats[k + 1], yStats[i], 160, 30.0f),
                    title: Utility.ToDisplayCurrencyString(Mathf.Max(drops[k].PlaceAward[i], 0f), false, false, true, true),
                    style: textWhite);
            }
        }

        return page;
    }

    /// <summary>
    /// Rebuilding the help button after every drag keeps its icon and target in step with the page
    /// the drag stopped on.
    /// </summary>
    private void OnDragFinish(bool _Instant)
    {
        CreateHelpButton();
    }

    void CreateHelpButton()
    {
        // The previous container is removed first, so only one help button exists under m_Root.
        if (m_HelpButton.IsNotNULL())
        {
            m_HelpButton.Remove();
        }

        m_HelpButton = UINode.Create(parent: m_Root, id: "help_button", rect: m_Root.RectInLCS, storeRectUpdater: false);

        // target and icon are shared by createIcon and the click handler; createIcon picks the
        // page the next click moves to and draws the matching icon.
        UINode target = null;

        UINode icon = null;

        Action createIcon = () =>
        {
            if (icon.IsNotNULL())
            {
                icon.Remove();
            }

            // With no target yet or page 1 shown, the next click goes to page 2 and a 33-unit help
            // icon is drawn. On page 2 the click returns to page 1 and a 27-unit close icon is
            // drawn. Both icons sit against the background's right edge.
            if (m_Drag.Target.IsNULL() || m_Drag.Target == m_Page1)
            {
                target = m_Page2;
                var w = 33;
                var x = m_Root.RectInLCS.center.x + BG_WIDTH / 2 - w - 5f;
                var y = 83;

                icon = UIImage.Create(m_HelpButton, "help_button", new Rect(x, y, w, w), UIRender.GetStyle("help_icon2"));
            }
            else if (m_Drag.Target == m_Page2)
            {
                target = m_Page1;
                var w = 27;
                var x = m_Root.RectInLCS.center.x + BG_WIDTH / 2 - w - 8.0f;
                var y = 85;

                icon = UIImage.Create(m_HelpButton, "help_button", new Rect(x, y, w, w), UIRender.GetStyle("shootout_close_button"));
            }

            if (icon.IsNotNULL())
            {
                // The icon is created after the button over the same area and ignores events, so
                // it does not take the button's clicks.
                icon.IgnoreEvents = true;
            }
        };

        // The click area is 60×60 at the background's top-right corner, level with its top.
        UIButton.Create(m_HelpButton, "button", new Rect(m_Root.RectInLCS.center.x + BG_WIDTH / 2.0f - 60, BG_POS_Y, 60, 60.0f), null, null, () =>
        {
            // The handler moves to the chosen page, then redraws the icon so that target flips for
            // the next click.
            m_Drag.MoveTo(target, false);

            createIcon();
        });

        createIcon();
    }

    private Rect CreateTexts(Rect _Rect)
    {
        // The text strip is 45 high and inset 15 on each side.
        _Rect.height = 45f;
        _Rect = new RectOffset(15, 15, 0, 0).Remove(_Rect);
        List<string> texts = new List<string>();

        texts.Add(Utility.StringFormat(Language.Get("DIALOG_CHIPS_BALANCE"), new object[] { Utility.ToDisplayCurrencyString(Account.instance.Info.RealAmount, false, false, true, true) }).ToUpperInvariant());
        double gold = Account.instance.Info.Gold;

        // The gold line appears only when the gold balance is above zero.
        if (gold > 0.0)
        {
            texts.Add(Utility.StringFormat(Language.Get("SHOP_COINS_PRICE"), new object[] { gold }).ToUpperInvariant());
        }
        UITournamentRewardString.Create(this, "tournament_reward_string", _Rect, texts.ToArray(), UIRender.GetStyle("sitngo_buyin_comment"));

        return _Rect;
    }

    private int GetCurrentRound()
    {
        // ShootOutLevel is cast to the desk-type enum; the three shootout round values map to 1–3,
        // and any other value falls back to round 1.
        PokerTournamentDeskType item = (PokerTournamentDeskType)Account.instance.Info.ShootOutLevel;
        switch (item)
        {
            case PokerTournamentDeskType.ShootoutRound1:
                return (1);

            case PokerTournamentDeskType.ShootoutRound2:
                return (2);

            case PokerTournamentDeskType.ShootoutRound3:
                return (3);
        }

        return 1;
    }
}
