/*
 * Builds the content of a dialog for creating a private Pro poker table, handing the base dialog
 * its banner, inner-content, text and button builders through the overridden node properties. The
 * inner content draws a framed area with a title and help tip on top, three label/value rows
 * below, and a category wheel whose callback, OnUpdateCategory, fills the value texts from
 * Account.instance.PokerProDeskTypes and records the chosen index in m_Category. The positive
 * button reads that index again, checks the chips for the minimum buy-in, builds a PokerTableInfo
 * and passes it with m_Return to TableManager.instance.Create. Instances come from the static
 * Create, which also stores the return delegate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Classe per creare un tavolo privato Pro
/// </summary>
public class UICreatePrivateProTable : UIDialogNotificationContent
{
    #region Constant
    /// <summary>
    /// X positions are local to the bottom frame node: column 1 spans 55 to 230 and column 2 spans
    /// 295 to 450 of its 505-unit width.
    /// </summary>
    const float COL1_POS_X      = 55;
    const float COL2_POS_X      = 295;

    const float COL1_WIDTH      = 175;
    const float COL2_WIDTH      = 155;
    /// <summary>
    /// Besides being a width, this value is used as a vertical offset: the top title is raised 20
    /// above the node centre, and the help tip sits 20 - 17 = 3 below the help icon.
    /// </summary>
    const float SEP_WIDTH       = 20;

    const float SEP1_POS_X      = 247;
    #endregion

    #region Variabili Private
    /// <summary>
    /// These three texts exist only after CreateContentBottom has run, which is why
    /// OnUpdateCategory checks each one before writing.
    /// </summary>
    UIText m_BuyInValue;
    UIText m_BlindValue;
    UIText m_PlayersValue;
    
    /// <summary>
    /// Passed unchanged to TableManager.instance.Create when the positive button creates the table.
    /// </summary>
    System.Action m_Return;

    /// <summary>
    /// -1 means no category chosen yet, so the positive button does nothing until the wheel reports
    /// a valid index.
    /// </summary>
    int m_Category = -1;
    #endregion

    #region Properties
    protected override Action<Rect> CreateBannerNode
    {
        get
        {
            return (_Rect) =>
            {
                CreateBanner(this, _Rect, GetBannerColor(), GetTitle(), GetSubtitle());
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
            return (_Rect) =>
            {
                // The rect is returned unchanged, so the button area keeps the size the caller
                // gave it, unlike the inner content and texts, which set their own heights.
                CreateButtons(this, _Rect, GetButtons());
                return _Rect;
            };
        }
    }

    float Col1PosX
    {
        get { return COL1_POS_X; }
    }

    float Col2PosX
    {
        get { return COL2_POS_X; }
    }

    float Col1Width
    {
        get { return COL1_WIDTH; }
    }

    float Col2Width
    {
        get { return COL2_WIDTH; }
    }
    #endregion

    /// <summary>
    /// Create the content of the dialog
    /// </summary>
    /// <param name="_Group">The parent node of the dialog</param>
    /// <param name="_Rect">The dialog rectangle</param>
    /// <param name="_Close">The close delegate</param>
    static public UICreatePrivateProTable Create(UINode _Group, string _ID, Rect _Rect, System.Action _Close, System.Action _Return)
    {
        // The private Create runs base.Create first and only then stores the return delegate.
        UICreatePrivateProTable lObject = UITools.CreateObject<UICreatePrivateProTable>(_Group, _ID);
        lObject.Create(_Rect, _Close, _Return);

        return lObject;
    }

    /// <summary>
    /// Create the content of the dialog
    /// </summary>
    /// <param name="_Rect">The dialog rectangle</param>
    /// <param name="_Close">The close delegate</param>
    private void Create(Rect _Rect, System.Action _Close, System.Action _Return)
    {
        base.Create(_Rect, _Close);
        m_Return = _Return;
    }

    #region Private
    void OnUpdateCategory(int _Category)
    {
        // Called by the category wheel. A null list or an out-of-range index is ignored, and the
        // same index reported twice rewrites nothing; with 5 types and m_Category 2, a report of 3
        // fills the three texts from type 3, and a report of 5 is dropped.
        DeskType[] lTypes = Account.instance.PokerProDeskTypes;
        
        if ( lTypes != null && _Category >= 0 && _Category < lTypes.Length )
        {
            if (_Category != m_Category)
            {
                DeskType lInfo = lTypes[_Category];
                m_Category = _Category;

                if (m_BuyInValue.IsNotNULL())
                    m_BuyInValue.Text = lInfo.Buyin.ToString();

                if (m_BlindValue.IsNotNULL())
                    m_BlindValue.Text = lInfo.BlindsToString();

                if ( m_PlayersValue.IsNotNULL() )
                    m_PlayersValue.Text = lInfo.Places.ToString();
            }
        }
    }
    #endregion

    /// <summary>
    /// Return the banner colors
    /// </summary>
    /// <returns>The banner colors</returns>
    BannerColor GetBannerColor()
    {
        return BannerColor.Red;
    }

    /// <summary>
    /// Return the tournament title
    /// </summary>
    /// <returns>The title</returns>
    string GetTitle()
    {
        return Language.Get("CREATE_PRIVATE_TABLE_TITLE", false).ToUpperInvariant();
    }

    /// <summary>
    /// Return the tournament subtitle
    /// </summary>
    /// <returns>The subtitle</returns>
    string GetSubtitle()
    {
        return string.Empty;
    }

    /// <summary>
    /// Creazione del frame centrale
    /// </summary>
    /// <param name="_Rect">Rect</param>
    /// <returns></returns>
    Rect CreateInnerFrameContent(Rect _Rect)
    {
        // The height is fixed at 322 and the adjusted rect is returned so the caller knows the
        // space used: the top frame spans y 50–102, the bottom 104–234, the triangle 234–250 and
        // the wheel 256–306.
        _Rect.height = 322;

        //******************************************************
        //***                  INNER FRAME                   ***
        //******************************************************
        UINode lParent = UINode.Create(this, "inner_frame", _Rect, false);
        UIUtils.CreateInnerFrame(lParent, lParent.RectInLCS);


        //******************************************************
        //***                    TOP FRAME                   ***
        //******************************************************
        float lTopBorder = lParent.RectInLCS.center.x - 252.5f;
        // lTopBorder is the centre minus half of 505, so both 505-wide frames are horizontally
        // centred.
        Rect lRectTop = new Rect(lTopBorder, 50, 505, 52);
        UIImage.Create(lParent, "top", lRectTop, UIRender.GetStyle("background_transparent_top"));


        //******************************************************
        //***                  BOTTOM FRAME                  ***
        //******************************************************
        Rect lRectBottom = new Rect(lTopBorder, 104, 505, 130);
        UIImage.Create(lParent, "bottom", lRectBottom, UIRender.GetStyle("background_transparent_bottom"));


        //******************************************************
        //***                   TRIANGLE                     ***
        //******************************************************
        UIImage.Create(lParent, "triangle", new Rect(lParent.RectInLCS.center.x - 12, 234, 24, 16), UIRender.GetStyle("background_transparent_triangle"));


        //******************************************************
        //***                    CONTENT                     ***
        //******************************************************
        CreateContentTop    (lParent, lRectTop);
        CreateContentBottom (lParent, lRectBottom);


        //******************************************************
        //***                  WHEEL PRO                     ***
        //******************************************************
        UIBuyInWheelProCategories.Create(lParent, "tournament_wheel", new Rect(lParent.RectInLCS.center.x - 275, 256, 550, 50), OnUpdateCategory, AppConfig.IS_HD);


        // Returns the caller's rect with only its height changed.
        return _Rect;
    }


    /// <summary>
    /// Create contenuto parte superiore
    /// </summary>
    /// <param name="_Parent">Parent</param>
    /// <param name="_Rect">Rect</param>
    void CreateContentTop(UINode _Parent, Rect _Rect)
    {
        UINode lParent = UINode.Create(_Parent, "top", _Rect, false);

        // Title
        UIText.Create(lParent, "title", new UnityEngine.Rect(lParent.RectInLCS.center.x - 225, lParent.RectInLCS.center.y - SEP_WIDTH, 450, 40),
            Language.Get("CREATE_PRIVATE_PRO_TABLE_SELECT_STAKES", false).ToUpperInvariant(), UIRender.GetStyle("sitngo_buyin_title"));

        //help button
        float lButtonX = lParent.RectInLCS.xMax - 44 - 4;
        // The 44×44 icon sits 4 in from the right edge and 6 down from the top, while the
        // clickable button covers the larger 80×80 top-right corner.
        float lButtonY = lParent.RectInLCS.yMin + 6;

        UINode lHelpButtonImage = UIImage.Create(lParent, "help_button_image", new Rect(lButtonX, lButtonY, 44, 44), UIRender.GetStyle("help_icon2"));

        // Declared before assignment so the click delegate can capture it and use its world rect
        // as the tip's anchor.
        UINode lHelpButton = null;
        lHelpButton = UIButton.Create(lParent, "help_button", new Rect(lParent.RectInLCS.xMax - 80, lParent.RectInLCS.yMin, 80, 80), null, null, delegate()
        {
            const float WIDTH = 570.0f;
            const float HEIGHT = 200;

            // The 570-wide tip is centred on the dialog, and its top edge is placed just below the
            // help icon.
            float lX = RectInWCS.center.x - WIDTH / 2;
            float lY = lHelpButtonImage.RectInWCS.yMax + SEP_WIDTH - 17;

            // check if help tip contained in the table window
            float l_overflow = lHelpButtonImage.RectInWCS.xMin + 34 + 30 - (lX + WIDTH);
            if (l_overflow > 0)
                lX += l_overflow;

            // The tip's triangle points up at the icon's centre x.
            UITip.Instantiate(new Rect(lX, lY, WIDTH, HEIGHT),  lHelpButton.RectInWCS, Language.Get("CREATE_PRIVATE_TABLE_TITLE", false).ToUpperInvariant(), UIRender.GetStyle("tournaments_window_text_header"), 
                                Language.Get("CREATE_PRIVATE_TABLE_HELP", false), UIRender.GetStyle("tournaments_window_text_body"), lHelpButtonImage.RectInWCS.center.x, UITip.TriangleAlign.Top, lHelpButtonImage);
        });

    }
    
    /// <summary>
    /// Create contenuto parte inferiore
    /// </summary>
    /// <param name="_Parent">Parent</param>
    /// <param name="_Rect">Rect</param>
    void CreateContentBottom(UINode _Parent, Rect _Rect)
    {
        UINode lParent = UINode.Create(_Parent, "bottom", _Rect, false);
        lParent.OptimizeStrategy = UIOptimizeStrategy.Parallel;



        // Rows sit at y 7, 46 and 85, each 38 high, one unit apart.
        UIStyle lLabelStyle = UIRender.GetStyle("create_private_pro_table_label");

        // Column 1
        UIText.Create(lParent, "column_place_1", new Rect(Col1PosX, 7, Col1Width, 38), Language.Get("CREATE_PRIVATE_PRO_TABLE_BUYINS", false).ToUpperInvariant(), lLabelStyle);
        UIText.Create(lParent, "column_place_2", new Rect(Col1PosX, 46, Col1Width, 38), Language.Get("CREATE_PRIVATE_PRO_TABLE_STAKES", false).ToUpperInvariant(), lLabelStyle);
        UIText.Create(lParent, "column_place_3", new Rect(Col1PosX, 85, Col1Width, 38), Language.Get("CREATE_PRIVATE_PRO_TABLE_PLACES", false).ToUpperInvariant(), lLabelStyle);
        

        // Column 2
        UIStyle lValueStyle = UIRender.GetStyle("create_private_pro_table_value");
        // Values start empty and are filled by OnUpdateCategory; the players value uses the
        // disabled style.
        m_BuyInValue = UIText.Create(lParent, "column_values_1", new Rect(Col2PosX, 7, Col2Width, 38), string.Empty, lValueStyle);
        m_BlindValue = UIText.Create(lParent, "column_values_2", new Rect(Col2PosX, 46, Col2Width, 38), string.Empty, lValueStyle);
        m_PlayersValue = UIText.Create(lParent, "column_values_3", new Rect(Col2PosX, 85, Col2Width, 38), string.Empty, UIRender.GetStyle("create_private_pro_table_value_disabled"));
    }

    /// <summary>
    /// Create della stringa con i jack del player
    /// </summary>
    /// <param name="_Rect">Rect</param>
    /// <returns></returns>
    Rect CreateTexts(Rect _Rect)
    {
        // The 45-high strip loses 15 on each side, so its width shrinks by 30.
        _Rect.height = 45;
        RectOffset lMargin = new RectOffset(15, 15, 0, 0);
        _Rect = lMargin.Remove(_Rect);

        List<string> lTexts = new List<string>();
        // Shows the account's current real chip balance inside the localized balance string.
        lTexts.Add(Language.Get("DIALOG_CHIPS_BALANCE").StringFormat(Utility.ToDisplayCurrencyString(Account.instance.Info.RealAmount, false, false)).ToUpperInvariant());

        UITournamentRewardString.Create(this, "tournament_reward_string", _Rect, lTexts.ToArray(), UIRender.GetStyle("sitngo_buyin_comment"));
        
        return _Rect;
    }

    /// <summary>
    /// Create buttons configuration
    /// </summary>
    /// <returns>The buttons</returns>
    UIContentButton[] GetButtons()
    {
        // A single positive button, activated by click or the Return key.
        return new UIContentButton[] 
        { 
            // POSITIVE BUTTON
            new UIContentButton() 
            {
                Text = Language.Get("CREATE_PRIVATE_TABLE_BUTTON", false),
                Type = UIContentButton.ButtonType.Positive,
                Delegate = delegate()
                {
                    DeskType[] lTypes = Account.instance.PokerProDeskTypes;

                    // Rechecked at press time: the list may be null or the wheel may never have
                    // reported a valid index.
                    if (lTypes == null || m_Category < 0 || m_Category >= lTypes.Length)
                        return;

                    DeskType lInfo = lTypes[m_Category];

                    if (lInfo == null)
                        return;

                    // If the chips fall short of the minimum buy-in, nothing is created; the
                    // callback closes this dialog only when it receives true.
                    if ( !GameManager.instance.IsEnoughChips(lInfo.Buyin.MinBuyin, (bool _Value) => 
                                { 
                                    if(_Value && m_Close != null)
                                        m_Close(); 
                                }) )
                        return;

                    PokerTableInfo lInfoPro = new PokerTableInfo();
                    lInfoPro.ID = ulong.MaxValue;
                    lInfoPro.Private = true;
                    lInfoPro.GameID = GameID.POKER;
                    lInfoPro.Places = lInfo.Places;
                    lInfoPro.Buyin = lInfo.Buyin;
                    // Small and big blinds become the table's min and max bet.
                    lInfoPro.MinBet = lInfo.SmallBlind;
                    lInfoPro.MaxBet = lInfo.BigBlind;
                    lInfoPro.IsPro = true;

                    TableManager.instance.Create(lInfoPro, m_Return);
                    
                    // DontCloseOnPress is set, so the dialog closes only here after the create
                    // request, while every early return leaves it open.
                    if(m_Close != null)
                        m_Close();
                },
                DontCloseOnPress = true,
                HotKey = KeyCode.Return
            }

        };
    }
}
