/*
 * Shows a roulette player's name, balance, total bet and last win in an info bar above the table,
 * and keeps the menu bar in step with tutorial mode. The static Instantiate picks the HD or SD
 * subclass, and Init builds it through the virtual Create. Each frame Update calls DoUpdate, which
 * moves the shown money and win counters toward the player's real values and checks the roulette's
 * tutorial flag. The HD subclass adds labels that resize their shared font, a countdown progress
 * bar and a one-time "YouWin" dealer message per round.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/InfoBar")]
public class GUIInfoBar : UINode
{
	protected Roulette				m_Roulette		= null;
	public PlayerRoulette			Player
	{
		get { return m_Player; }
		set
		{
			// Setting a player copies its current Money and LastWin into the shown counters, so
			// the new player's figures appear at once instead of counting up from the previous
			// player's values.
			m_Player = value;
			if (m_Player != null)
			{
				m_Money = m_Player.Money;
				m_LastWin = m_Player.LastWin;
			}
			UpdatePlayer();
		}
	}

	public virtual Vector2 BalancePointer
	{
		get { return Vector2.zero; }
	}


	public virtual Vector2 TotalBetPointer
	{
		get { return Vector2.zero; }
	}



	/// <summary>
	/// Shown balance, which DoUpdate moves toward Player.Money over several frames; GetMoney
	/// returns this value and not Player.Money.
	/// </summary>
	private double					m_Money			= 0;
	private double					m_LastWin		= 0;
	private PlayerRoulette			m_Player		= null;

	/// <summary>
	/// Last tutorial state seen by DoUpdate; it starts false, so a roulette that begins in tutorial
	/// mode disables the panel on the first frame.
	/// </summary>
	private bool					m_PrevTutorialMode = false;

	public static GUIInfoBar Instantiate(Roulette _Roulette)
	{
		// AppConfig.IS_HD picks the subclass; both are created under the roulette's object with
		// the name "InfoBar".
		GUIInfoBar Panel = null;
		if (AppConfig.IS_HD)
		{
			Panel = UITools.CreateObject<GUIInfoBarHD>(_Roulette, "InfoBar");
		}
		else
		{
			Panel = UITools.CreateObject<GUIInfoBarSD>(_Roulette, "InfoBar");
		}
		return Panel;
	}

	private void Update()
	{
		DoUpdate();
	}

	public void Init(Roulette _Roulette)
	{
		Create(_Roulette);
	}

	public virtual void EnableWinPanel(double _Result)
	{
	}

	public virtual void DisableWinPanel() { }

	public virtual Vector2 GetProgressPos()
	{
		return Vector2.zero;
	}

	protected virtual void Create(Roulette _Roulette)
	{
		base.Create(_Roulette.RectInLCS);
		m_Roulette = _Roulette;
	}

	protected virtual void UpdatePlayer()
	{

	}

	protected string GetName()
	{
		// Falls back to the signed-in account's nick when no player is set, and to an empty string
		// if account info is missing too.
		if (Player != null) return Player.Name;
		if (Account.instance.Info != null) return Account.instance.Info.Nick;
		return string.Empty;
	}

	protected double GetMoney()
	{
		if (Player != null) return m_Money;
		// Without a player, the account amount is shown directly and is not animated.
		if (Account.instance.Info != null) return Account.instance.Info.Amount;
		return 0;
	}

	protected double GetTotalBet()
	{
		return Player != null ? Player.TotalBet : 0;
	}
	/// <summary>
	/// Moves _Current one frame's step toward _Result and returns the new value; only gaps above 5
	/// are animated, and a gap of 5 or less, or any drop, snaps straight to _Result.
	/// </summary>
	protected double UpdateCounter(double _Result, double _Current)
	{
		double diff = _Result - _Current;

		if (diff > 5)
		{
			// At low frame rates (deltaTime of 0.1 s or more) the step is not scaled, so the
			// counter reaches the target in one frame.
			if (10 * Time.deltaTime < 1)
			{
				// The step is the whole-number part of the gap times 10 times deltaTime, so each
				// frame covers about a tenth of the gap per 1/100 s. Example: result 1000, current
				// 900, deltaTime 0.02: diff = 100 * 10 * 0.02 = 20, giving 920.
				diff = (long)diff * 10 * (double)Time.deltaTime;
			}

			return _Current + diff;
		}

		return _Result;
	}

	protected virtual void DoUpdate()
	{
		if (m_Player != null)
		{
			m_Money = UpdateCounter(m_Player.Money, m_Money);
			m_LastWin = UpdateCounter(m_Player.LastWin, m_LastWin);
		}

		if (m_Roulette.IsNotNULL())
		{
			// Flipping the stored flag instead of copying it keeps it matched to TutorialMode, so
			// EnablePanel runs only on a change, and the panel is turned off while the tutorial is
			// on.
			if (m_PrevTutorialMode != m_Roulette.TutorialMode)
			{
				m_PrevTutorialMode = !m_PrevTutorialMode;
				EnablePanel(!m_PrevTutorialMode);
			}
		}
	}

	protected virtual void EnablePanel(bool _Enable)
	{
	}
}


[AddComponentMenu("GUI/Scripts/InfoBarHD")]
public class GUIInfoBarHD : GUIInfoBar
{
    /// <summary>
    /// Opacity given to the bar's background frame in Create.
    /// </summary>
    private const float ANIMATION_TIME = 0.5f;
    private const float FRAME_OPACITY  = 0.75f;

    private UINode       m_InfoBar;
    private LabelDesc    m_TotalBetDesc;
    private LabelDesc    m_TotalWinDesc;
    private LabelDesc    m_BalanceDesc;
    private LabelDesc    m_MinMaxDesc;
    private UIImage      m_ProgressImage;
    private UIImage      m_ProgressFrame;
    private UIStyle      m_DefaultLabelStyle;
    private UIStyle      m_CurrentLabelStyle;
    private UIStyle      m_ProgressStyle;
    /// <summary>
    /// NaN never compares equal, not even to itself, so the first call of each Get...String builds
    /// its text and caches it.
    /// </summary>
    private double       m_TotalBetPrevValue = double.NaN;
    private double       m_MoneyPrevValue    = double.NaN;
    private double       m_LastWinPrevValue  = double.NaN;
    private string       m_TotalBetPrevString;
    private string       m_MoneyPrevString;
    private string       m_LastWinPrevString;
    private string       m_MinMaxPrevString;
    private double       m_LastWin      = 0;
    /// <summary>
    /// Armed flag: EnableWinPanel sends the "YouWin" dealer message once, then stays silent until
    /// DisableWinPanel resets this.
    /// </summary>
    private bool         m_YouWinAnonce = true;

    /// <summary>
    /// The bar sits 2 units in from the screen edges, just below the menu bar's height, and is
    /// about 3.6% of the camera height tall.
    /// </summary>
    private Rect    GeneralRect             => new Rect(ScreenBordersPadding, UIMenuBarHD.ViewHeight + ScreenBordersPadding, Width, Height);
    private float   Width                   => UICamera.width  - 2 * ScreenBordersPadding;
    private float   Height                  => 0.036458332f    * UICamera.height;
    private float   ScreenBordersPadding    => 2f;
    private float   ProgressWidth           => 0.2f * Width;
    private float   ProgressHeight          => 0.7f * Height;
    /// <summary>
    /// The progress bar is centred horizontally, takes 20% of the bar's width and 70% of its
    /// height, and is centred vertically.
    /// </summary>
    private Rect    ProgressRect            => new Rect(0.5f * Width - 0.5f * ProgressWidth, 0.5f * (Height - ProgressHeight), ProgressWidth, ProgressHeight);
    /// <summary>
    /// The right dock starts 5% of the bar width past the progress bar. The left dock starts at 1%
    /// and uses 98% of the space before the progress bar.
    /// </summary>
    private float   RightDockOffset         => ProgressRect.xMax + 0.05f * Width;
    private float   LeftDockOffset          => 0.01f * Width;
    private float   RightDockWidth          => Width - RightDockOffset;
    private float   LeftDockWidth           => 0.98f * (ProgressRect.xMin - LeftDockOffset);
    /// <summary>
    /// Points at the balance label's centre, moved by -25 on y, in world coordinates; it needs the
    /// labels already built by Create.
    /// </summary>
    public override Vector2 BalancePointer  => new Vector2(m_BalanceDesc.Label.RectInWCS.center.x,  m_BalanceDesc.Label.RectInWCS.center.y  - 25f);
    public override Vector2 TotalBetPointer => new Vector2(m_TotalBetDesc.Label.RectInWCS.center.x, m_TotalBetDesc.Label.RectInWCS.center.y - 25f);

    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.Input; }
    }

    /// <summary>
    /// Ties a label to the delegate that yields its text, and keeps the rect and style it was built
    /// with so a fitted font size can be checked against them.
    /// </summary>
    class LabelDesc
    {
        public delegate string LabelStringDelegate();

        public                LabelDesc(UINode _Group, string _ID, LabelStringDelegate _String, Rect _Rect, UIStyle _Style)
        {
            String            = _String;
            ID                = _ID;
            Rect              = _Rect;
            Style             = _Style;
            Label             = UIText.Create(_Group, ID, Rect, String(), _Style);
            // Starts from the text just shown, so the first change check only fires when the
            // delegate's output really changes.
            PreviousStringValue = Label.Text;
        }

        public LabelStringDelegate String                 { get; private set; }
        public string PreviousStringValue                 { get; set; }
        public string ID                                  { get; private set; }
        public Rect   Rect                                { get; private set; }
        public UIStyle Style                              { get; private set; }
        public UIText Label                               { get; set; }
        public void   Update()                            => Label.Text = String();
        public static bool operator true(LabelDesc _Desc) => null != _Desc && _Desc.Label.IsNotNULL();
        public static bool operator false(LabelDesc _Desc)=> null == _Desc || _Desc.Label.IsNotNULL();
    }

    protected override void DoUpdate()
    {
        base.DoUpdate();

        if (m_InfoBar.IsNULL())
        {
            return;
        }

        // If any label's new text would fit at a different font size, all four are rebuilt;
        // otherwise each label just gets its fresh text.
        if (NeedToRecreateLabels())
        {
            CreateLabels();
        }
        else
        {
            m_TotalBetDesc.Update();
            m_TotalWinDesc.Update();
            m_BalanceDesc.Update();
            m_MinMaxDesc.Update();
        }

        UpdateProgress();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // Turns the menu bar controls back on, since tutorial mode may have left them off when
        // this bar is destroyed.
        if (UIMenuBarHD.instance.IsNotNULL())
        {
            UIMenuBarHD.instance.EnableControls(true);
        }
    }

    public override void EnableWinPanel(double _Result)
    {
        if (m_YouWinAnonce)
        {
            m_Roulette.SendDealerMessage("YouWin");
            m_YouWinAnonce = false;
        }
    }

    public override void DisableWinPanel()
    {
        m_YouWinAnonce = true;
    }

    public override Vector2 GetProgressPos()
    {
        if (m_ProgressFrame.IsNULL())
        {
            return Vector2.zero;
        }

        return new Vector2(m_ProgressFrame.RectInWCS.center.x, m_ProgressFrame.RectInWCS.center.y - 0.04f * UICamera.height);
    }

    protected override void Create(Roulette _Roulette)
    {
        base.Create(_Roulette);

        m_InfoBar           = Create(this, "info_bar", GeneralRect, false);
        // A frame filling the whole bar, drawn behind the labels and progress bar.
        var frame           = UIImage.Create(m_InfoBar, "frame", new Rect(0, 0, Width, Height), UIRender.GetStyle("mainmenu_frame_blank"), false);
        frame.SetAlpha(FRAME_OPACITY);
        // Copied so that CreateLabels can derive per-build styles without changing the shared base
        // style.
        m_DefaultLabelStyle = new UIStyle(UIRender.GetStyle("game_panel_info_label_hd"));
        m_ProgressStyle     = UIRender.GetStyle("game_panel_bet_proegess");

        CreateLabels();
        CreateProgressBar();
        CreateGameMenu();
    }

    private void CreateGameMenu()
    {
        GUIGameMenuHD.Instantiate(this, m_Roulette);
    }

    private void UpdateProgress()
    {
        // A zero timer duration skips the update, which avoids dividing by zero.
        if (m_ProgressStyle != null && m_Roulette.Timer.Duration != 0.0f)
        {
            // Progress is the used share of the timer. Example: Timeout 15 of Duration 20 gives 1
            // - 0.75 = 0.25, a bar a quarter long and a quarter of the way from red to green.
            float progress = 1.0f - Mathf.Clamp01(m_Roulette.Timer.Timeout / m_Roulette.Timer.Duration);
            if (progress < 0.1f)
            {
                m_ProgressStyle.Padding.left = 0;
                m_ProgressStyle.Padding.right = 0;
            }
                
            Color color = Color.Lerp(Color.red, Color.green, progress);
            Rect rect = new Rect(2, 2, ProgressWidth - 6, ProgressHeight - 4);

            // Below 5% the bar image is removed. It is created again the next time progress
            // reaches 5%, and the length is set by scaling x instead of resizing the rect.
            if (progress >= 0.05f)
            {
                if (m_ProgressImage.IsNULL())
                {
                    m_ProgressImage = UIImage.Create(m_ProgressFrame, "progress", rect, m_ProgressStyle);
                }

                m_ProgressImage.Color = color;
                m_ProgressImage.transform.localScale = new Vector3(progress, 1, 1);
            }
            else if (m_ProgressImage.IsNotNULL())
            {
                m_ProgressImage.Remove(-1f);
            }
        }
    }

    private void CreateProgressBar()
    {
        m_ProgressFrame = UIImage.Create(m_InfoBar, "game_panel_total_bet_amount_frame", ProgressRect, UIRender.GetStyle("game_panel_bet_progress_frame_hd"), false);
    }

    private void CreateLabels()
    {
        // The true operator of LabelDesc gates these removals, so on the first build, when the
        // descriptors are still null, nothing is removed.
        if (m_TotalWinDesc)
        {
            m_TotalWinDesc.Label.Remove();
        }

        if (m_TotalBetDesc)
        {
            m_TotalBetDesc.Label.Remove();
        }

        if (m_BalanceDesc)
        {
            m_BalanceDesc.Label.Remove();
        }

        if (m_MinMaxDesc)
        {
            m_MinMaxDesc.Label.Remove();
        }

        // The left dock is split evenly between balance and total bet, and the right dock evenly
        // between win and min/max.
        var balance_rect     = new Rect(LeftDockOffset, 0, 0.5f * LeftDockWidth, Height);
        var totalbet_rect    = new Rect(balance_rect.xMax, 0, 0.5f * LeftDockWidth, Height);
        var win_rect         = new Rect(RightDockOffset, 0, 0.5f * RightDockWidth, Height);
        var minmax_rect      = new Rect(win_rect.xMax, 0, 0.5f * RightDockWidth, Height);
        m_CurrentLabelStyle  = new UIStyle(m_DefaultLabelStyle);
        // All four labels share the smallest font size that fits each text in its own rect, so
        // they look the same size.
        m_CurrentLabelStyle.FontSize = (int)Mathf.Min(new float[] {
            m_DefaultLabelStyle.GetFitStyle(GetTotalBetString(),     totalbet_rect.width, totalbet_rect.height).FontSize,
            m_DefaultLabelStyle.GetFitStyle(GetTotalWinString(),     win_rect.width,      win_rect.height).FontSize,
            m_DefaultLabelStyle.GetFitStyle(GetBalanceString(),      balance_rect.width,  balance_rect.height).FontSize,
            m_DefaultLabelStyle.GetFitStyle(GetMinMaxString(),       minmax_rect.width,   minmax_rect.height).FontSize});

        m_BalanceDesc        = new LabelDesc(m_InfoBar, "Balance",     GetBalanceString,  balance_rect,  m_CurrentLabelStyle);
        m_TotalBetDesc       = new LabelDesc(m_InfoBar, "TotalBet",    GetTotalBetString, totalbet_rect, m_CurrentLabelStyle);
        m_TotalWinDesc       = new LabelDesc(m_InfoBar, "TotalWin",    GetTotalWinString, win_rect,      m_CurrentLabelStyle);
        m_MinMaxDesc         = new LabelDesc(m_InfoBar, "MinMax",      GetMinMaxString,   minmax_rect,   m_CurrentLabelStyle);
    }

    private string GetTotalBetString()
    {
        var amount = GetTotalBet();

        // The formatted string is rebuilt only when the amount changes, because the label
        // delegates call this every frame.
        if (amount != m_TotalBetPrevValue)
        {
            m_TotalBetPrevValue  = amount;
            m_TotalBetPrevString = Utility.StringFormat(Language.Get("GAME_TOTAL_BET"), amount.ToString("C", Utility.CurrencyFormatInfo)).ToUpper();
        }

        return m_TotalBetPrevString;
    }

    private string GetBalanceString()
    {
        var amount = GetMoney();

        if (amount != m_MoneyPrevValue)
        {
            m_MoneyPrevValue = amount;
            m_MoneyPrevString = Utility.StringFormat(Language.Get("GAME_BALANCE"), amount.ToString("C", Utility.CurrencyFormatInfo)).ToUpper();
        }

        return m_MoneyPrevString;
    }

    private string GetTotalWinString()
    {
        var amount = Player == null ? 0.0d : Player.LastWin;

        if (amount != m_LastWinPrevValue)
        {
            m_LastWinPrevValue   = amount;
            // Unlike bet and balance, the win amount goes to the format without currency
            // formatting.
            m_LastWinPrevString  = Utility.StringFormat(Language.Get("GAME_TOTAL_WIN"), amount).ToUpper();
        }

        return m_LastWinPrevString;
    }

    private string GetMinMaxString()
    {
        double MinBet;
        double MaxBet;

        m_Roulette.GetMinMaxBets(out MinBet, out MaxBet);

        // Built again on every call and not cached, since it reads the roulette's current limits
        // each time.
        return  Utility.StringFormat(Language.Get("GAME_MINMAX"), Utility.CashToCompactString(MinBet), Utility.CashToCompactString(MaxBet)).ToUpper();
    }

    private bool NeedToRecreateLabels()
    {
        // Short-circuit evaluation stops at the first label that needs a new size, so the later
        // labels' PreviousStringValue is not updated in that call; the rebuild then resets all
        // four from their new text.
        return CheckFontSizeWasChanged(m_TotalBetDesc)
               || CheckFontSizeWasChanged(m_TotalWinDesc)
               || CheckFontSizeWasChanged(m_BalanceDesc)
               || CheckFontSizeWasChanged(m_MinMaxDesc);
    }

    private bool CheckFontSizeWasChanged(LabelDesc _Desc)
    {
        // A new font size is computed only when the text changed, and it is compared with the size
        // the label was built with.
        return CheckTextWasChanged(_Desc)
               && m_DefaultLabelStyle.GetFitStyle(_Desc.String(), _Desc.Rect.width, _Desc.Rect.height).FontSize != _Desc.Style.FontSize;
    }

    private bool CheckTextWasChanged(LabelDesc _Desc)
    {
        // Has a side effect: it saves the new text, so a second call with unchanged text returns
        // false.
        var newStringValue      = _Desc.String();
        var stringValueWasDirty = _Desc.PreviousStringValue != newStringValue;
        _Desc.PreviousStringValue    = newStringValue;
        return stringValueWasDirty;
    }

    protected override void UpdatePlayer()
    {
    }

    protected override void EnablePanel(bool _Enable)
    {
        // During tutorial mode, DoUpdate passes false here, which turns the menu bar controls off.
        if (UIMenuBarHD.instance.IsNotNULL())
        {
            UIMenuBarHD.instance.EnableControls(_Enable);
        }
    }
}
