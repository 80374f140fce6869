/*
 * Shows a tutorial speech balloon holding tip text, Back and Next buttons, an optional pointer
 * arrow and a pulsing glow over the Next button. Instantiate creates the node and then calls
 * Create, which places the balloon differently in HD and SD layouts and builds every child from
 * the rect properties. Those same properties are read again in UpdateSizes, so children follow the
 * balloon whenever it is resized. The visibility and state setters let the tutorial flow toggle
 * the buttons, and Update animates the glow only while it is active.
 */
using UnityEngine;

/// <summary>
/// Balloon for tutorial with text and navigation buttons.
/// </summary>
public class GUIPokerTutorialBalloon : UINode
{
    #region Constants
    private const float BALLOON_WIDTH   = 385;
    private const float BALLOON_HEIGHT  = 275;

    private const float NAV_BUTTON_WIDTH    = 110;
    private const float NAV_BUTTON_HEIGHT   = 35;
    private const float NAV_BUTTON_OFFSET   = 16; // from edge of balloon

    private const float ARROW_OFFSET = -30f;

    private const float BALLOON_WIDTH_HD        = 385;
    private const float BALLOON_HEIGHT_HD       = 275;
    private const float NAV_BUTTON_WIDTH_HD     = 110;
    private const float NAV_BUTTON_HEIGHT_HD    = 35;
    private const float ARROW_OFFSET_HD         = 20f;
    #endregion


    #region Members
    private UIButton    m_ButtonNext;
    private UIButton    m_ButtonBack;
    private UIText      m_BalloonText;
    private UIImage     m_Background;
    private UIImage     m_Arrow;
    private UIImage     m_ButtonGlow;
    private bool        m_RightArrow;
    #endregion


    #region static constructors
    public static GUIPokerTutorialBalloon Instantiate
    (
        UINode _Parent,
        System.Action _BackButtonHandler,
        System.Action _NextButtonHandler,
        bool _NoButtonsStyle,
        bool _RightArrow
    )
    {
        GUIPokerTutorialBalloon result = UITools.CreateObject< GUIPokerTutorialBalloon > (
            _Parent,
            "GUIPokerTutorialBalloon" );

        result.Create(
            _Parent,
            _BackButtonHandler,
            _NextButtonHandler,
            _NoButtonsStyle,
            _RightArrow);

        return  result;
    }
    #endregion


    #region Properties
    float ArrowOffset   { get { return AppConfig.IS_HD ? ARROW_OFFSET_HD : ARROW_OFFSET; } }

    float BalloonWidth  { get { return AppConfig.IS_HD ? BALLOON_WIDTH_HD : BALLOON_WIDTH; } }
    float BalloonHeight { get { return AppConfig.IS_HD ? BALLOON_HEIGHT_HD : BALLOON_HEIGHT; } }

    float NavButtonWidth    { get { return AppConfig.IS_HD ? NAV_BUTTON_WIDTH_HD : NAV_BUTTON_WIDTH; } }
    float NavButtonHeight   { get { return AppConfig.IS_HD ? NAV_BUTTON_HEIGHT_HD : NAV_BUTTON_HEIGHT; } }

    UIStyle ArrowStyle { get { return UIRender.GetStyle( "tutorial_balloon_arrow" ); } }

    /// <summary>
    /// With the SD width of 385 and button width of 110 the arrow sits at x = 192.5 + (385 - 300) *
    /// 0.25 = 213.75, and at y = 275 - 17 = 258, just below the bottom edge.
    /// </summary>
    Rect    ArrowRectBottom { get
    {
        // position arrow in 1/4 points from balloon's center
        Rect    result = new Rect(
            RectInLCS.width / 2 + (RectInLCS.width -  (NavButtonWidth + 40) * 2 ) * 0.25f,
            RectInLCS.height - 17,
            ArrowStyle.SpriteSize.width,
            ArrowStyle.SpriteSize.height );

        return  result;
    }}

    /// <summary>
    /// The x is 12 less than the balloon's width, so the arrow sits at its right edge, vertically
    /// centred.
    /// </summary>
    Rect    ArrowRectRight { get
    {
        //position arrow outside
        float   offset = -12;
        Rect    result = new Rect(
            RectInLCS.width + offset,
            RectInLCS.height * 0.5f,
            ArrowStyle.SpriteSize.width,
            ArrowStyle.SpriteSize.height );

        return  result;
    }}

    /// <summary>
    /// The text sits 20 in from the top-left corner in both HD and SD, with 40 taken off the width
    /// and 80 off the height to leave room for the buttons.
    /// </summary>
    Rect    TextRect { get
    {
        float   width   = BackgroundRect.width - 40;
        float   height  = BackgroundRect.height - 80;

        float offset_x  = ARROW_OFFSET_HD;
        float offset_y  = ARROW_OFFSET_HD;

        Rect    result  = new Rect( offset_x, offset_y, width, height );
        return  result;
    }}

    /// <summary>
    /// Back sits 12 from the left edge, and its bottom is NAV_BUTTON_OFFSET plus 3 above the
    /// balloon's bottom; Next mirrors this on the right.
    /// </summary>
    Rect    BackButtonRect  { get
    {
        float   width   = NavButtonWidth;
        float   height  = NavButtonHeight;
        float   edge    = 12;

        float  x  = BackgroundRect.xMin + edge;
        float  y  = BackgroundRect.yMax - height - NAV_BUTTON_OFFSET - 3.0f;

        Rect    result  = new Rect( x, y, width, height );
        return  result;
    }}

    Rect    NextButtonRect  { get
    {
        float   width   = NavButtonWidth;
        float   height  = NavButtonHeight;
        float   edge    = 12;

        float  x  = BackgroundRect.xMax - width - edge;
        float  y  = BackgroundRect.yMax - height - NAV_BUTTON_OFFSET - 3.0f;

        Rect    result  = new Rect( x, y, width, height );
        return  result;
    }}

    Rect    BackgroundRect  { get { return RectInLCS; } }

    /// <summary>
    /// The glow covers exactly the Next button's rect, so it overlays that button.
    /// </summary>
    Rect    ButtonGlowRect { get
    {
        float  x = NextButtonRect.x;
        float  y = NextButtonRect.y;
        float  w = NavButtonWidth;
        float  h = NavButtonHeight;

        Rect result = new Rect(x, y, w, h);

        return result;
    }}

    Rect    ArrowRect       { get { return m_RightArrow ? ArrowRectRight : ArrowRectBottom; }}

    public UIButton    NextButton { get { return m_ButtonNext; } }

    /// <summary>
    /// This goes from 0 to 1 for each glow cycle; Update wraps it.
    /// </summary>
    private float m_ButtonGlowPhase = 0.0f;

    private const float NEXT_BUTTON_GLOW_SPEED = 1.0f;

    #endregion


    #region Methods
    public void Create
    (
        UINode _Parent,
        System.Action _BackButtonHandler,
        System.Action _NextButtonHandler,
        bool _NoButtonsStyle,
        bool _RightArrow
    )
    {
        UIStyle style_balloon       = UIRender.GetStyle( "tutorial_multiview_balloon" );
        UIStyle style_arrow         = UIRender.GetStyle( "tutorial_balloon_arrow" );
        UIStyle style_nav_button    = UIRender.GetStyle( "tutorial_balloon_nav_button" );
        UIStyle style_button_glow   = UIRender.GetStyle( "tutorial_dialog_button_glow" );

        Rect rect;
        // In HD the balloon sits near the parent's left edge, 350 above the bottom; in SD it sits
        // at the top right, 50 down, overlapping the right edge by 5.
        if(AppConfig.IS_HD)
            rect = new Rect( _Parent.RectInLCS.x + 10, _Parent.RectInLCS.height - 350 - BalloonHeight, BalloonWidth, BalloonHeight );
        else
            rect = new Rect(_Parent.RectInLCS.width - BalloonWidth + 5, 50, BalloonWidth, BalloonHeight);

        // The balloon's own rect has to exist first, because every child rect below is computed
        // from RectInLCS.
        Create( rect );

        m_Background = UIImage.Create(this, "TutorialBalloonBackground", BackgroundRect, style_balloon);

        m_RightArrow    = _RightArrow;
        // In the no-buttons style the arrow is never created, so m_Arrow stays null and
        // UpdateSizes skips it; the buttons are still created.
        if(!_NoButtonsStyle)
        {
            m_Arrow = UIImage.Create( this, "TutorialBalloonArrow", ArrowRect, style_arrow );
        }
        m_ButtonBack    = UIButton.Create( this, "ButtonBack", BackButtonRect, Language.Get( "POKER_TUTORIAL_BUTTON_BACK" ), style_nav_button, _BackButtonHandler, UIButtonHoverModificator.GlowEffect);
        m_ButtonNext    = UIButton.Create( this, "ButtonNext", NextButtonRect, Language.Get( "POKER_TUTORIAL_BUTTON_NEXT" ), style_nav_button, _NextButtonHandler, UIButtonHoverModificator.GlowEffect);
        m_ButtonGlow    = UIImage.Create( this, "ButtonGlow", ButtonGlowRect, style_button_glow);
        // The glow lies on top of the Next button, so it ignores events to let clicks reach the
        // button.
        m_ButtonGlow.IgnoreEvents = true;

        m_BalloonText   = UIText.Create( this, "TipText", TextRect, string.Empty, UIRender.GetStyle( "tutorial_balloon_text" ) );
    }

    public void SetBackButtonVisibility(bool _Visible)
    {
        if(ExtensionUINode.IsNotNULL(m_ButtonBack))
            m_ButtonBack.gameObject.SetActive(_Visible);
    }
    /// <summary>
    /// The glow is shown and hidden together with Next so that it never pulses over a missing
    /// button.
    /// </summary>
    public void SetNextButtonVisibility(bool _Visible)
    {
        if(ExtensionUINode.IsNotNULL(m_ButtonNext))
            m_ButtonNext.gameObject.SetActive(_Visible);

        if(ExtensionUINode.IsNotNULL(m_ButtonGlow))
            m_ButtonGlow.gameObject.SetActive(_Visible);
    }

    public void SetBackButtonState(bool _Enable)
    {
        if(ExtensionUINode.IsNotNULL(m_ButtonBack))
            m_ButtonBack.SetState(_Enable);
    }
    /// <summary>
    /// Disabling Next also hides the glow, which stops the pulse in Update.
    /// </summary>
    public void SetNextButtonState(bool _Enable)
    {
        if(ExtensionUINode.IsNotNULL(m_ButtonNext))
            m_ButtonNext.SetState(_Enable);

        if (ExtensionUINode.IsNotNULL(m_ButtonGlow))
        {
            m_ButtonGlow.gameObject.SetActive(_Enable);
        }

    }

    /// <summary>
    /// Call this only after Create, since m_BalloonText is assigned there and is used here without
    /// a null check.
    /// </summary>
    public void SetTipText(string _NewText)
    {
        m_BalloonText.Text = _NewText;
    }

    public void SetNextButtonCustomText(string _Text)
    {
        if(ExtensionUINode.IsNotNULL(m_ButtonNext))
            m_ButtonNext.Text = _Text;
    }

    
    void Update()
    {
        if (ExtensionUINode.IsNotNULL(m_ButtonGlow) && m_ButtonGlow.gameObject.activeSelf)
        {
            // At a speed of 1 one cycle takes one second.
            m_ButtonGlowPhase += Time.deltaTime * NEXT_BUTTON_GLOW_SPEED;

            m_ButtonGlowPhase = Mathf.Repeat(m_ButtonGlowPhase, 1.0f);

            // This folds the phase into a triangle wave, so alpha rises from 0 to 1 over half a
            // second and then falls back; a phase of 0.25 or 0.75 both give an alpha of 0.5.
            float m_Phase = m_ButtonGlowPhase <= 0.5f ? m_ButtonGlowPhase : 1.0f - m_ButtonGlowPhase;

            m_ButtonGlow.SetAlpha( Mathf.Clamp01(m_Phase / 0.5f) );
        }
    }

    /// <summary>
    /// Each child rect is recomputed from the new RectInLCS, and the null checks cover children
    /// that were never created, such as the arrow.
    /// </summary>
    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);

        if(ExtensionUINode.IsNotNULL(m_Background))
            m_Background.Rect = BackgroundRect;

        if(ExtensionUINode.IsNotNULL(m_Arrow))
            m_Arrow.Rect = ArrowRect;

        if(ExtensionUINode.IsNotNULL(m_ButtonBack))
            m_ButtonBack.Rect = BackButtonRect;
        if(ExtensionUINode.IsNotNULL(m_ButtonNext))
            m_ButtonNext.Rect = NextButtonRect;

        if(ExtensionUINode.IsNotNULL(m_BalloonText))
            m_BalloonText.Rect = TextRect;

        if(ExtensionUINode.IsNotNULL(m_ButtonGlow))
            m_ButtonGlow.Rect = ButtonGlowRect;
    }



    #endregion
}
