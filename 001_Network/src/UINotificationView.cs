/*
 * Builds one notification row from left to right: an optional picture column (a single icon, one
 * player card, or a row of overlapping avatars), then a vertically centred block of title and text
 * lines, then a strip of buttons in the right 220 units, plus an optional "time ago" label. The
 * public static Create overloads choose the picture and wrap it in a CreateImageContentDelegate.
 * The private Create runs that delegate first, and the delegate advances a shared x offset by
 * reference. The text column starts at that offset and takes the width that is left. Title and
 * body font sizes are fitted to the space before the buttons and time label are added, and Update
 * refreshes the time label once a minute.
 */
using UnityEngine;
using System;

public class UINotificationView : UINode
{
	/// <summary>
	/// Draws the left-hand picture into _Group and adds the width it used to _XOffset; the private
	/// Create uses the final offset as the left edge of the text.
	/// </summary>
	public delegate void CreateImageContentDelegate(UINode _Group, Rect _Rect, ref float _XOffset);

    public class UICircleWebImage : UIWebImage
    {
        /// <summary>
        /// With _Background false the image gets UIStyle.none; otherwise it gets the
        /// "background_web" style.
        /// </summary>
        public static UICircleWebImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Prefetch, bool _Background = true, bool _Loader = true, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit)
        {
            UICircleWebImage cInstance = UITools.CreateObject<UICircleWebImage>(_Group, _ID);
            cInstance.Create(_Rect, _Prefetch, _Background ? UIRender.GetStyle("background_web") : UIStyle.none, _Loader, _ScaleMode, UIReflectType.None);
            return cInstance;
        }

        /// <summary>
        /// Overrides the base image factory so the fetched picture is drawn as a UICircleImage with
        /// an orange outline (255, 128, 5).
        /// </summary>
        protected override IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
        {
            UICircleImage cImage = UICircleImage.Create(_Group, _ID, _Rect, _Style, _AlwaysOnScreen);
            cImage.OutlineColor = new Color32(255, 128, 5, 255);
            return cImage;
        }
    }
    /// <summary>
    /// Describes one right-hand button: its content (text and click delegate), an optional icon and
    /// style, and an Enabled check that defaults to always true and is read again after each click.
    /// </summary>
    public class UIButtonConfig
    {
        public UIContentButton ButtonContent = new UIContentButton();
        public UIStyle Icon = null;
        public UIStyle Style = null;
        public Func<bool> Enabled = () => { return true; };
    }

    public const int DEFAULT_HEIGHT = 135;
    private const int ICON_SIZE = 90;
    /// <summary>
    /// Width of the picture column, in which icons are centred; a 90 icon sits at x = (120 - 90) /
    /// 2 = 15.
    /// </summary>
    private const int LEFT_SIDE = 120; // icon size
    /// <summary>
    /// Width kept free for buttons; CreateButtons divides it among them, and the text column leaves
    /// it plus 10 more unused.
    /// </summary>
    private const int RIGHT_SIDE = 220; // 220 for buttons
    private const int TEXT_PADDING = 5;

    private UIText m_TimeLabel;
    /// <summary>
    /// Time.time of the last refresh of m_TimeLabel; because it starts at 0, the first refresh
    /// comes once Time.time passes 60.
    /// </summary>
    private float m_LastTimeUpdate;
    private DateTime m_Time;

    public UINotificationView() { }
    /// <summary>
    /// An icon style wins over player infos: with _IconStyle set, _PlayersInfo is ignored, and with
    /// both null no picture is drawn and the text starts at x = 0.
    /// </summary>
    public static UINotificationView Create(UINode _Group, string _ID, Rect _Rect,
        UIContentStyle _ContentStyle,
        UIStyle _IconStyle, string _Title, string[] _Text, UIStyle _TitleStyle, UIStyle _TextStyle,
        PlayerInfo[] _PlayersInfo = null, 
        UINotificationView.UIButtonConfig[] _Buttons = null, 
        bool _CircleIcon = false,
        Action _Action = null,
        Color? _IconGlowColor = null,
        DateTime? _Time = null,
        float _IconSize = ICON_SIZE)
    {
        CreateImageContentDelegate cCreateImage = null;
        if (_IconStyle != null)
        {
            cCreateImage = CreateIconContent(_IconStyle, _CircleIcon, _IconGlowColor, _IconSize);
        }
        else if (_PlayersInfo != null)
        {
            cCreateImage = CreatePlayerAvatarContent(_PlayersInfo, _TitleStyle, _TextStyle, _IconSize, _IconGlowColor);
        }

        return Create(_Group, _ID, _Rect, _ContentStyle, cCreateImage, _Title, _Text, _TitleStyle, _TextStyle, _Buttons, _Action, _Time);
    }

    public static UINotificationView Create(UINode _Group, string _ID, Rect _Rect,
        UIContentStyle _ContentStyle,
        CreateImageContentDelegate _CreateImage, string _Title, string[] _Text, UIStyle _TitleStyle, UIStyle _TextStyle,
        UINotificationView.UIButtonConfig[] _Buttons = null,
        Action _Action = null,
        DateTime? _Time = null)
    {
        UINotificationView cInstance = UITools.CreateObject<UINotificationView>(_Group, _ID);
        cInstance.Create(_Rect, _ContentStyle, _CreateImage, _Title, _Text, _TitleStyle, _TextStyle, _Buttons, _Action, _Time);
        return cInstance;
    }

    private static CreateImageContentDelegate CreateIconContent(UIStyle _IconStyle, bool _CircleIcon = false, Color? _IconGlowColor = null, float _IconSize = ICON_SIZE)
    {
        // The delegate centres an _IconSize square in the picture column; in a 135 high row with
        // size 90 it sits at (15, 22.5).
        return (UINode _Group, Rect _Rect, ref float _XOffset) =>
        {
            float cOffsetX = (LEFT_SIDE - _IconSize) * 0.5f;
            float cOffsetY = (_Rect.height - _IconSize) * 0.5f;

            Rect iconRect = new Rect(cOffsetX, cOffsetY, _IconSize, _IconSize);
            if (_IconStyle != null)
            {
                // A style with a SpriteRequest is loaded as a web image; any other style is drawn
                // as a local image.
                if (_IconStyle.StateNormal.SpriteRequest != null)
                {
                    CreateWebIcon(_Rect, iconRect, _Group, _IconStyle, _CircleIcon, ref _XOffset);
                }
                else
                {
                    CreateIcon(_Rect, iconRect, _Group, _IconStyle, _CircleIcon, ref _XOffset);
                }
            }

            // The glow is created after the icon, over the same square.
            if (_IconGlowColor != null)
            {
                CreateGlow(iconRect, _Group, (Color)_IconGlowColor);
            }
        };
    }

    private static void CreateWebIcon(Rect _Rect, Rect _IconRect, UINode _Group, UIStyle _Icon, bool _CircleIcon, ref float _xOffset)
    {
        if (_CircleIcon)
        {
            UICircleWebImage.Create(_Group, "image", _IconRect, _Icon, false);
        }
        else
        {
            UIWebImage.Create(_Group, "image", _IconRect, _Icon, false);
        }
        // Both icon variants advance the offset by the row height plus LEFT_SIDE, not by the icon
        // size; a default row gives 135 + 120 = 255.
        _xOffset += _Rect.height + LEFT_SIDE;
    }

    private static void CreateIcon(Rect _Rect, Rect _IconRect, UINode _Group, UIStyle _IconStyle, bool _CircleIcon, ref float _xOffset)
    {
        if (_CircleIcon)
        {
            // Local circle icons get a white outline, unlike the orange one used by
            // UICircleWebImage.
            UICircleImage cCircleIcon = UICircleImage.Create(_Group, "icon", _IconRect, _IconStyle);
            cCircleIcon.OutlineColor = Color.white;
        }
        else
        {
            UIImage.Create(_Group, "icon", _IconRect, _IconStyle, false);
        }
        _xOffset += _Rect.height + LEFT_SIDE;
    }

    private static CreateImageContentDelegate CreatePlayerAvatarContent(PlayerInfo[] _PlayersInfo, UIStyle _TitleStyle, UIStyle _TextStyle, float _IconSize = ICON_SIZE, Color? _IconGlowColor = null)
    {
        return (UINode _Group, Rect _Rect, ref float _XOffset) =>
        {
            if (_PlayersInfo == null) { return; }

            float cOffsetX = (LEFT_SIDE - _IconSize) * 0.5f;
            float cOffsetY = (_Rect.height - _IconSize) * 0.5f;

            Rect iconRect = new Rect(cOffsetX, cOffsetY, _IconSize, _IconSize);

            // Left alignment is set on new UIStyle objects built from the passed styles, not on
            // the passed styles themselves.
            UIStyle cTitleStyle = new UIStyle(_TitleStyle);
            cTitleStyle.Alignment = TextAnchor.MiddleLeft;
            UIStyle cTextStyle = new UIStyle(_TextStyle);
            cTextStyle.Alignment = TextAnchor.MiddleLeft;

            // One player gets a full card with the name styles, and two or more get avatars only;
            // an empty array draws no player but can still add the glow.
            if (_PlayersInfo.Length == 1)
            {
                CreateSinglePlayerInfo(_Group, _Rect, _PlayersInfo[0], cTitleStyle, cTextStyle, ref _XOffset);
            }
            else if (_PlayersInfo.Length > 1)
            {
                CreatePlayersInfo(_Group, _Rect, _PlayersInfo, ref _XOffset);
            }

            if (_IconGlowColor != null)
            {
                CreateGlow(iconRect, _Group, (Color)_IconGlowColor);
            }
        };
    }

    private static void CreateSinglePlayerInfo(UINode _Group, Rect _Rect, PlayerInfo _PlayerInfo, UIStyle _TitleStyle, UIStyle _TextStyle, ref float _XOffset)
    {
        if (_PlayerInfo == null) { return; }
        int cOffsetX = 0;
        // The card spans the picture column plus a square of the row height, which matches the
        // offset added below.
        UINotificationPlayerView.Create(_Group, "avatar", new Rect(cOffsetX, 0f, LEFT_SIDE + _Rect.height, _Rect.height), _PlayerInfo, true, _TitleStyle, _TextStyle);
        _XOffset += _Rect.height + LEFT_SIDE;
    }

    private static void CreatePlayersInfo(UINode _Group, Rect _Rect, PlayerInfo[] _PlayersInfo, ref float _XOffset)
    {
        if (_PlayersInfo == null) { return; }

        // Avatars start at x = 15 and step 30 apart while each is 90 wide, so they overlap; with
        // three players the last one spans 75 to 165.
        float cYPosition = (_Rect.height - ICON_SIZE) * 0.5f;
        float cXPosition = 15f;

        for (int i = 0; i < _PlayersInfo.Length; i++)
        {
            UIPlayerAvatar2 cAvatar2 = UIPlayerAvatar2.Create(_Group, "avatar", new Rect(cXPosition, cYPosition, ICON_SIZE, ICON_SIZE), Color.white, _PlayersInfo[i]);
            cXPosition += 30;
        }

        // This offset is 60 less than for other pictures, so a default row gives 135 + 120 - 60 =
        // 195.
        _XOffset += _Rect.height + LEFT_SIDE - 60;
    }

    private static void CreateGlow(Rect _Rect, UINode _Group, Color _GlowColor)
    {
        // Creates two glow sprites over the icon rect, and only the first takes its colour mask
        // from _GlowColor. In each config the first function returns deltaTime * 360 / 1.2 (300
        // per second). The second returns Clamp01(Sin(2t)), which is above 0 for half of every
        // π-second cycle and 0 for the other half.
        UIStyle cAvatarGlowStyleFirstRound = UIRender.GetStyle("dialog_quest_notification_glow_1");
        cAvatarGlowStyleFirstRound.StateNormal.ColorMask = _GlowColor;
        UIAnimatedGlow.Create(_Group, _Rect, new UIAnimatedGlow.SpriteConfig(cAvatarGlowStyleFirstRound, (time, deltaTime) => { return (deltaTime) * 360f / 1.2f; }, (time, deltaTime) => { return Mathf.Clamp01(Mathf.Sin(time * 2)); }),
                                                             new UIAnimatedGlow.SpriteConfig(UIRender.GetStyle("dialog_quest_notification_glow_2"), (time, deltaTime) => { return (deltaTime) * 360f / 1.2f; }, (time, deltaTime) => { return Mathf.Clamp01(Mathf.Sin(time * 2)); })
                                                            );
    }

	//--------------------------------------------------------
	private void Create(Rect _Rect, 
		UIContentStyle _ContentStyle,
		CreateImageContentDelegate _CreateImage, string _Title, string[] _Text, UIStyle _TitleStyle, UIStyle _TextStyle,
		UINotificationView.UIButtonConfig[] _Buttons, Action _Action, DateTime? _Time)
	{
		base.Create(_Rect);

        // A null text array is treated as no body lines, so the loops and the title fit below can
        // use its Length.
        if (_Text == null)
        {
            _Text = new string[0];
        }

        float cXOffset = 0f;
		// The picture delegate runs first because the left edge and width of the text column
		// depend on the offset it leaves.
		if (_CreateImage != null) { _CreateImage(this, Rect, ref cXOffset); }
        float cLeftSide = cXOffset; // <-- add to cPosX the size of image or players info (it depend of notification type)
        // An 800 wide row with an icon gets offset 255 and width 800 - 255 - 220 - 10 = 315.
        float cWidth = _Rect.width - cLeftSide - RIGHT_SIDE - 10f; // 220 - buttons

        UIStyle cTitleStyle = GetTitleStyle(_Title, _Text, _TitleStyle, cWidth, Rect.height);
        float cFinalHeight = cTitleStyle.CalcHeight(_Title, cWidth);  // <-- Title height
        // cXPosition holds a vertical value: first the total block height (title, paddings and
        // each body line's height), later the top of the centred block.
        float cXPosition = cFinalHeight + TEXT_PADDING * ( _Text.Length - 1); // <-- Add padding to the notification height

        UIStyle cTextStyle = GetTextStyle(_Text, _TextStyle, cWidth, Rect.height - cFinalHeight, cTitleStyle.FontSize);
        for (int i = 0; i < _Text.Length; i++)
        {
            float cCurrentTextHeight = cTextStyle.CalcHeight(_Text[i], cWidth);
            cXPosition += (cCurrentTextHeight);
        }

        // Centres the block in the row; a 135 high row with 95 units of content puts the title at
        // y = 20.
        cXPosition = (Rect.height - cXPosition) * 0.5f;

        CreateText(this, cTitleStyle, new Rect(cLeftSide, cXPosition, cWidth, cFinalHeight), _Title);

        // Each body line goes below the title and the lines before it, with TEXT_PADDING between
        // them, using the same measured heights as above.
        float cXOffsetText = cFinalHeight + TEXT_PADDING;
        for (int i = 0; i < _Text.Length; i++)
        {
            float cCurrentTextHeight = cTextStyle.CalcHeight(_Text[i], cWidth);
            CreateText(this, cTextStyle, new Rect(cLeftSide, cXPosition + cXOffsetText, cWidth, cCurrentTextHeight), _Text[i]);
            cXOffsetText += (cCurrentTextHeight + TEXT_PADDING);
        }

        // Buttons are laid out against this node's local rect, so they line up with its right
        // edge.
        CreateButtons(this, _Buttons, RectInLCS, _Action);
        CreateTime(this, _Time);
	}

    private UIStyle GetTitleStyle(string _Title, string[] _Text, UIStyle _TitleStyle, float _Width, float _Height)
    {
        UIStyle cTitleStyle = new UIStyle(_TitleStyle);
        cTitleStyle.Alignment = TextAnchor.UpperCenter;
        // The title is fitted into its share of the height, height / (1 + lines), which is 135 / 3
        // = 45 with two body lines; FitText is then switched off so the fitted size stays fixed.
        UIStyle cFitTitleStyle = cTitleStyle.GetFitStyle(_Title, _Width, _Height / (1 + _Text.Length));
        cFitTitleStyle.FitText = false;
        return cFitTitleStyle;
    }

    private UIStyle GetTextStyle(string[] _Text, UIStyle _TextStyle, float _Width, float _Height, float _MaxSize)
    {
        UIStyle cTextStyle = new UIStyle(_TextStyle);
        cTextStyle.Alignment = TextAnchor.UpperCenter;

        // The body font is the smallest size that fits every line into height / lines, capped at
        // the title's size so body text is never larger than the title; with no lines the size
        // ends as 0, but then no line is drawn.
        int cMinSize = 0;
        for (int i = 0; i < _Text.Length; i++)
        {
            UIStyle cFitTextStyle = cTextStyle.GetFitStyle(_Text[i], _Width, _Height / _Text.Length);
            // 0 marks that no size has been found yet, so the first line's fitted size is taken as
            // is.
            cMinSize = (cMinSize == 0) ? cFitTextStyle.FontSize : Mathf.Min(cFitTextStyle.FontSize, cMinSize);
        }

        cTextStyle.FontSize = (int)Mathf.Min(_MaxSize, cMinSize);
        cTextStyle.FitText = false;
        return cTextStyle;
    }

    private void CreateTime(UINode _Group, DateTime? _Time)
    {
        if (_Time == null) { return; }

        // m_Time is kept so Update can recompute the label; without a time no label exists and
        // Update does nothing.
        m_Time = (DateTime)_Time;
        m_TimeLabel = UIText.Create(_Group, "time", new Rect(0f, 10f, Rect.width - 25f, 50f), ConvertToString(m_Time), UIRender.GetStyle("events_box_time_text"), false);
    }

    /// <summary>
    /// Reports elapsed time in its largest unit and rounds years and months up. 400 days gives 400
    /// / 365 = 1 with 35 left over, so 2 years, and 45 days gives 2 months. Spans of 1 to 30 days
    /// show as days, then come hours, minutes, and seconds above 5. Five seconds or less, and any
    /// future time (every part zero or negative), show the "now" text.
    /// </summary>
    private static string ConvertToString(DateTime _DateTime)
    {
        TimeSpan cPassedTime = DateTime.Now - _DateTime;

        if (cPassedTime.Days > 365) // 365 ++ days (years)
        {
            int cYears = cPassedTime.Days / 365;
            if (cPassedTime.Days % 365 != 0) { ++cYears; }
            return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_YEARS_AGO"), cYears);
        }
        else if (cPassedTime.Days > 30) // 30 ++ days (month)
        {
            int cMonths = cPassedTime.Days / 30;
            if (cPassedTime.Days % 30 != 0) { ++cMonths; }
            return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_MONTHS_AGO"), cMonths);
        }
        else if (cPassedTime.Days > 0) // from 1 to 30 days
        {
            return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_DAYS_AGO"), cPassedTime.Days);
        }
        else if (cPassedTime.Hours > 0)
        {
            return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_HOURS_AGO"), cPassedTime.Hours);
        }
        else if (cPassedTime.Minutes > 0)
        {
            return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_MINUTES_AGO"), cPassedTime.Minutes);
        }
        else if (cPassedTime.Seconds > 5)
        {
            return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_SECONDS_AGO"), cPassedTime.Seconds);
        }
        else if(cPassedTime.Seconds <= 5)
        {
            return Language.Get("NOTIFICATION_BOX_TIME_NOW");
        }

        return string.Empty;
    }

    private void CreateText(UINode _Group, UIStyle _TextStyle, Rect _Rect, string _Title)
    {
        UIText.Create(_Group, "text", _Rect, _Title, _TextStyle, false);
    }

	//--------------------------------------------------------
	private void CreateButtons(UINode _Group, UINotificationView.UIButtonConfig[] _Buttons, Rect _Rect, Action _Action)
	{
		if (_Buttons == null) { return; }

		float cSpace = 5f;
		float cRightSide = 10f;
		int cButtonNumber = 1;
		// Width of each button after a 10 right margin and 5 between buttons; two buttons give
		// (220 - 10 - 5) / 2 = 102.5.
		float cButtonWidth = (RIGHT_SIDE - cRightSide - cSpace * (_Buttons.Length - 1)) / _Buttons.Length;
		float cHeight = 64f;
		float cOffsetTop = ( _Rect.height - cHeight ) * 0.5f;
		foreach (UINotificationView.UIButtonConfig cButtonConfig in _Buttons)
		{
            UIButton cCurrentButton = null;
			// The per-iteration copy and cCurrentButton are captured by the click lambda. It runs
			// the button's delegate, reads Enabled again into Condition, and then runs the shared
			// _Action.
			UINotificationView.UIButtonConfig cButtonConfigCopy = cButtonConfig;
            // Buttons fill from the right: button k sits at width - k * (buttonWidth + 5) - 10, so
            // button 1 is the rightmost.
            Rect cBtRect = new Rect(_Rect.width - cButtonWidth * cButtonNumber - cSpace * cButtonNumber - cRightSide, cOffsetTop, cButtonWidth, cHeight);
            cCurrentButton = UIButton.Create(_Group, "button" + cButtonNumber, cBtRect, cButtonConfigCopy.ButtonContent.Text, cButtonConfigCopy.Style, () =>
                {
					if (cButtonConfigCopy.ButtonContent.Delegate != null) { cButtonConfigCopy.ButtonContent.Delegate(); }
					cCurrentButton.Condition = cButtonConfigCopy.Enabled();
                    if (_Action != null) { _Action(); }
				}, UIButtonHoverModificator.BelowTextAppearingEffect);

            // Condition is also set at creation, so the starting state follows Enabled.
            cCurrentButton.Condition = cButtonConfigCopy.Enabled();

			if (cButtonConfig.Icon != null)
			{
				// The icon is a separate image over the button rect, shifted with AddY(-2f) and
				// flagged IgnoreEvents.
				UIImage cIcon = UIImage.Create(this, "icon_" + cButtonNumber, cBtRect.AddY(-2f), cButtonConfig.Icon, false);
				cIcon.IgnoreEvents = true;
			}

			cButtonNumber++;
		}
	}

	private void Update()
	{
		// Only rows created with a time have a label, and it is rebuilt at most once per 60
		// seconds of Time.time.
		if (this.IsNotNULL(m_TimeLabel))
		{
            float cUnityTime = Time.time;
			if (cUnityTime - m_LastTimeUpdate > 60f)
			{
				m_TimeLabel.Text = ConvertToString(m_Time);
				m_LastTimeUpdate = cUnityTime;
			}
		}
	}
}
