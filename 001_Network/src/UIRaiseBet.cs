/*
 * A vertical bet slider that lets the player pick an amount between Min and Max, then confirms it
 * through the supplied callback. The static factory picks an HD or SD, poker or blackjack
 * subclass; each subclass supplies the layout rects and styles that the instance Create uses to
 * build the background, min/max labels, filled track, slider and three value balloons. Show must
 * run before use, because it sets Min, Max and the start value. After that, slider drags, touch
 * events and a per-frame countdown move the control between its states. Every path ends in Hide,
 * and Confirm also passes the rounded amount on.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class UIRaiseBet : UINode
{
	/// <summary>
	/// Initial is set by Show. Fast follows CurrentState being set to Fast, and a touch-up then
	/// confirms at once. Normal starts a DEADLINE countdown that auto-confirms, and touches outside
	/// the zone go to other controls.
	/// </summary>
	public enum State
	{
		Initial = 0,
		Fast = 1,
		Normal = 2,
	}

	/// <summary>
	/// Chooses which of the three balloons is visible. AllIn is used only when the value sits at
	/// Max and MaxIsAllMoney is set.
	/// </summary>
	private enum BalloonType
	{
		Unpressed = 0,
		Pressed = 1,
		AllIn = 2
	}

	/// <summary>
	/// Maps a raw amount to the amount that is displayed and confirmed.
	/// </summary>
	public delegate double ChipsRoundEventHandler(double _Amount);

	/// <summary>
	/// Seconds from entering Normal, or finishing a drag, until Update auto-confirms.
	/// </summary>
	private const float DEADLINE = 3f;

	private const float ALLIN_GLOWING_FRAME_STAR_APPEARING_DELAY = 0.05f;

	private const float ALLIN_GLOWING_FRAME_DURATION = 1f;

	private const float CLICK_SOUND_DELAY = 0.05f;

	private System.Action<double> m_Confirm;

	private System.Action m_Hide;

	/// <summary>
	/// Null means no countdown. Each UpdateVal(double, bool) call clears it, so any value change
	/// stops auto-confirm until the next drag ends.
	/// </summary>
	private float? m_DeadlineTime;

	private State m_State;

	private UINode m_Background;

	private UINode m_SliderEmpty;

	private UINode m_TransferPressedLeft;

	private UINode m_TransferPressedRight;

	private UINode m_TransferAllInLeft;

	private UINode m_AllinStars;

	private UINode m_TransferAllInRight;

	private UINode m_TransferUnpressed;

	private UIButton m_ConfirmButton;

	private UILabel m_Min;

	private UILabel m_Max;

	private BalloonType m_BalloonType;

	/// <summary>
	/// Set while a touch has moved outside IsPositionAcceptable. The slider and balloons are then
	/// hidden, and the next touch-up cancels instead of confirming.
	/// </summary>
	private bool m_TransferHidden;

	/// <summary>
	/// Time of the last tick sound, used to space ticks at least CLICK_SOUND_DELAY apart.
	/// </summary>
	private float m_LastClickSound;

	protected virtual string RaiseValueKey => "POKER_PANEL_RAISE";

	protected abstract Rect SliderRect { get; }

	protected abstract Rect TransferPressedRect { get; }

	protected abstract Rect TransferUnpressedRect { get; }

	protected abstract Rect MinValueRect { get; }

	protected abstract Rect MaxValueRect { get; }

	protected abstract Rect ValueRectLeft { get; }

	protected abstract Rect ValueRectRight { get; }

	protected abstract UIStyle RaiseBackgroundStyle { get; }

	protected abstract UIStyle MinMaxValueStyle { get; }

	protected abstract UIStyle SliderStyle { get; }

	protected abstract UIStyle SliderThumbStyle { get; }

	protected abstract UIStyle ValueLeftStyle { get; }

	protected abstract UIStyle ValueRightStyle { get; }

	protected abstract UIStyle BalloonStyle { get; }

	protected abstract UIStyle UnpressedLabelStyle { get; }

	protected abstract UIStyle AllinBalloonStyle { get; }

	protected abstract UIStyle UnpressedBackgroundStyle { get; }

	protected abstract UIStyle SliderFullStyle { get; }

	protected abstract UIStyle SliderEmptyStyle { get; }

	public static float AllinButtonExtension => 36f;

	protected virtual bool ShowMaxTransfer => false;

	protected virtual string InitialRaiseButtonLanguageKey => "POKER_PANEL_RAISE_DEFAULT";

	/// <summary>
	/// The setter runs the side effects for the new state before storing it. An unknown value is
	/// logged but still stored.
	/// </summary>
	public State CurrentState
	{
		get
		{
			return m_State;
		}
		set
		{
			switch (value)
			{
			case State.Fast:
				ShowPressValue();
				Slider.UseControl();
				break;
			case State.Normal:
				ShowUnpressValue();
				m_DeadlineTime = DEADLINE + Time.time;
				if (m_ConfirmButton.IsNotNULL())
				{
					m_ConfirmButton.Text = (ConfirmButtonUpperCase ? Language.Get("POKER_PANEL_RAISE_CONFIRM").ToUpperInvariant() : Language.Get("POKER_PANEL_RAISE_CONFIRM"));
				}
				break;
			case State.Initial:
				m_DeadlineTime = null;
				m_TransferHidden = false;
				ShowValue(BalloonType.Unpressed);
				Slider.Control.gameObject.SetActive(value: true);
				if (TransferPressedLabel.IsNotNULL())
				{
					TransferPressedLabel.Color = Color.white;
				}
				if (TransferUnpressedLabel.IsNotNULL())
				{
					TransferUnpressedLabel.Color = Color.white;
				}
				if (m_ConfirmButton.IsNotNULL())
				{
					m_ConfirmButton.Text = (ConfirmButtonUpperCase ? Language.Get(InitialRaiseButtonLanguageKey).ToUpperInvariant() : Language.Get(InitialRaiseButtonLanguageKey));
				}
				break;
			default:
				Print.LogError("Uknonwn raise control state: " + value);
				break;
			}
			m_State = value;
		}
	}

	protected ChipsRoundEventHandler ChipsRound { get; set; }

	/// <summary>
	/// Val passed through ChipsRound. For example, with Min 100, Max 5000 and Val 3456, this gives
	/// 3500.
	/// </summary>
	public double RoundedAmount => ChipsRound(Val);

	public double Min { get; private set; }

	public double Max { get; private set; }

	public bool MaxIsAllMoney { get; private set; }

	/// <summary>
	/// The amount at mid-slider. Because of the squared curve in PercentToVal, with Min 100 and Max
	/// 1100 this is 350, not 600.
	/// </summary>
	public double Center => PercentToVal(0.5);

	protected double Val { get; set; }

	/// <summary>
	/// Inverted slider fraction used for vertical layout: 0 when Val equals Max and 1 when Val
	/// equals Min. The setter inverts it back before mapping to a value.
	/// </summary>
	public double PercentValue
	{
		get
		{
			return 1.0 - ValToPercent(Val);
		}
		set
		{
			UpdateVal(PercentToVal(1.0 - value));
		}
	}

	public UISlider Slider { get; set; }

	protected UINode TransferPressed { get; set; }

	protected UILabel TransferPressedLabel { get; set; }

	protected UINode TransferAllIn { get; set; }

	protected UIButton TransferAllInLabel { get; set; }

	protected UINode TransferUnpressed { get; set; }

	protected UIButton TransferUnpressedLabel { get; set; }

	protected UINode SliderEmptyClip { get; set; }

	protected UINode SliderFullClip { get; set; }

	protected UIImage SliderFull { get; set; }

	protected UIImage SliderEmpty { get; set; }

	protected virtual bool ConfirmButtonUpperCase => false;

	/// <summary>
	/// The control's own rect grown by AllinButtonExtension, so the background also covers the
	/// extra strip used for the all-in balloon.
	/// </summary>
	private Rect BackgroundRect => new RectOffs(0f, 0f, AllinButtonExtension, 0f).Add(RectInLCS);

	/// <summary>
	/// The part of the track below the thumb. For example, with a usable track of 200 (slider
	/// height minus thumb) and PercentValue 0.25, it starts 50 down and is 150 tall.
	/// </summary>
	protected Rect SliderFullClipRect => new Rect(SliderRect.x + SliderRect.width / 2f - SliderEmptyStyle.SpriteSize.width / 2f, SliderRect.y + ThumbHeight / 2f + (SliderRect.height - ThumbHeight) * (float)PercentValue, SliderEmptyStyle.SpriteSize.width, (SliderRect.height - ThumbHeight) * (float)(1.0 - PercentValue));

	protected Rect SliderEmptyClipRect => new Rect(SliderRect.x + SliderRect.width / 2f - SliderEmptyStyle.SpriteSize.width / 2f, SliderRect.y + ThumbHeight / 2f, SliderEmptyStyle.SpriteSize.width, (SliderRect.height - ThumbHeight) * (float)PercentValue);

	/// <summary>
	/// Placed inside SliderFullClip and shifted up by the same offset as the clip, so the fill
	/// sprite stays aligned with the track while the clip shows only its lower part.
	/// </summary>
	protected Rect SliderFullRect => new Rect(0f, (0f - (SliderRect.height - ThumbHeight)) * (float)PercentValue, SliderEmptyStyle.SpriteSize.width, SliderRect.height - ThumbHeight);

	/// <summary>
	/// The whole usable track: sprite-wide, centred in SliderRect, starting half a thumb from the
	/// top and shortened by one thumb height.
	/// </summary>
	protected Rect SliderEmptyRect => new Rect(SliderRect.x + SliderRect.width / 2f - SliderEmptyStyle.SpriteSize.width / 2f, SliderRect.y + ThumbHeight / 2f, SliderEmptyStyle.SpriteSize.width, SliderRect.height - ThumbHeight);

	protected virtual UIStyle TransferAllInLeftStyle => UIRender.GetStyle("raise_balloon_allin_background_left");

	protected virtual UIStyle TransferAllInRightStyle => UIRender.GetStyle("raise_balloon_allin_background_right");

	protected float ThumbHeight => SliderThumbStyle.SpriteSize.height;

	protected RectOffset SliderPadding => SliderStyle.Padding;

	/// <summary>
	/// Returns null, with nothing created, for any GameID other than BLACKJACK or POKER.
	/// </summary>
	public static UIRaiseBet Create(UINode _Group, string _ID, Rect _Rect, System.Action<double> _Confirm, System.Action _Hide, GameID _GameID, UIButton _ConfirmButton = null)
	{
		UIRaiseBet raiseBet = null;
		if (AppConfig.IS_HD)
		{
			switch (_GameID)
			{
			case GameID.BLACKJACK:
				raiseBet = UITools.CreateObject<UIRaiseBetHDBlackjack>(_Group, _ID);
				break;
			case GameID.POKER:
				raiseBet = UITools.CreateObject<UIRaiseBetHD>(_Group, _ID);
				break;
			}
		}
		else
		{
			switch (_GameID)
			{
			case GameID.BLACKJACK:
				raiseBet = UITools.CreateObject<UIRaiseBetSDBlackjack>(_Group, _ID);
				break;
			case GameID.POKER:
				raiseBet = UITools.CreateObject<UIRaiseBetSD>(_Group, _ID);
				break;
			}
		}
		if (raiseBet.IsNotNULL())
		{
			raiseBet.Create(_Rect, _Confirm, _Hide, _ConfirmButton);
		}
		return raiseBet;
	}

	/// <summary>
	/// Builds all child nodes in dependency order. TransferPressed must exist before the left and
	/// right balloon images, because ValueRectLeft and ValueRectRight read its rect. Min and Max
	/// are still 0 here, and ValToPercent's zero-range guard keeps the layout math finite. The
	/// control finishes hidden, which also fires the hide callback.
	/// </summary>
	public virtual void Create(Rect _Rect, System.Action<double> _Confirm, System.Action _Hide, UIButton _ConfirmButton)
	{
		base.Create(_Rect);
		m_Confirm = _Confirm;
		m_Hide = _Hide;
		m_ConfirmButton = _ConfirmButton;
		ChipsRound = delegate(double _Amount)
		{
			// Exact Min and Max pass through unrounded, so an all-in or minimum bet is never
			// altered.
			if (_Amount == Min)
			{
				return Min;
			}
			if (_Amount == Max)
			{
				return Max;
			}
			// Rounds to two significant digits. For 3456: floor(log10) is 3, so the step is 10^2.
			// 34.56 rounds to 35, giving 3500, which is then clamped into [Min, Max].
			double exponent = Math.Floor(Math.Log10(_Amount)) - 1.0;
			double roundingStep = Math.Pow(10.0, exponent);
			_Amount /= roundingStep;
			_Amount = Math.Round(_Amount);
			_Amount *= roundingStep;
			return Math.Round(Math.Min(Max, Math.Max(Min, _Amount)));
		};
		m_Background = UIImage.Create(this, "raise_background", BackgroundRect, RaiseBackgroundStyle);
		m_Min = UILabel.Create(this, "min_value", MinValueRect, "$" + Utility.CashToCompactString(Min), MinMaxValueStyle);
		m_Max = UILabel.Create(this, "max_value", MaxValueRect, "$" + Utility.CashToCompactString(Max), MinMaxValueStyle);
		m_SliderEmpty = UIImage.Create(this, "slider_empty", SliderEmptyRect, SliderEmptyStyle);
		SliderFullClip = Create(this, "slider_full_clip", SliderFullClipRect);
		SliderFullClip.EnableAttribute(UIAttributeClipping.ID);
		// The slider's own value runs from 0 to 1 and is not inverted. Its callback skips writing
		// back to the slider, because the change came from it.
		Slider = UISlider.Create(this, "slider", SliderRect, 0.5, 0.0, 1.0, SliderStyle, SliderThumbStyle, delegate(double _Percent)
		{
			ShowPressValue();
			UpdateVal(PercentToVal(_Percent), _UpdateSlider: false);
		}, SliderLayout.Vertical);
		// When a drag ends, the pressed balloon becomes the tappable unpressed one and the
		// auto-confirm countdown restarts.
		Slider.OnChangeCompleted += delegate
		{
			ShowUnpressValue();
			m_DeadlineTime = DEADLINE + Time.time;
		};
		// Shared by the all-in balloon and the unpressed balloon. It hides first, so the hide
		// callback fires before the confirm callback.
		System.Action onClick = delegate
		{
			Hide();
			if (m_Confirm != null)
			{
				m_Confirm(RoundedAmount);
			}
		};
		TransferPressed = Create(this, "transfer_value_pressed", TransferPressedRect);
		m_TransferPressedLeft = UIImage.Create(TransferPressed, "transfer_value_pressed_left", ValueRectLeft, ValueLeftStyle);
		m_TransferPressedRight = UIImage.Create(TransferPressed, "transfer_value_pressed_right", ValueRectRight, ValueRightStyle);
		TransferPressedLabel = UILabel.Create(TransferPressed, "transfer_value_pressed_label", TransferPressed.RectInLCS, string.Empty, BalloonStyle);
		TransferAllIn = Create(this, "transfer_value_AllIn", TransferPressedRect);
		m_TransferAllInLeft = UIImage.Create(TransferAllIn, "transfer_value_alin_left", ValueRectLeft, TransferAllInLeftStyle);
		m_TransferAllInRight = UIImage.Create(TransferAllIn, "transfer_value_allin_right", ValueRectRight, TransferAllInRightStyle);
		TransferAllInLabel = UIButton.Create(TransferAllIn, "transfer_value_allin_label", TransferAllIn.RectInLCS, string.Empty, AllinBalloonStyle, onClick);
		TransferUnpressed = Create(this, "transfer_value_unpressed", TransferUnpressedRect);
		m_TransferUnpressed = UIImage.Create(TransferUnpressed, "transfer_value_unpressed_background", TransferUnpressed.RectInLCS, UnpressedBackgroundStyle);
		TransferUnpressedLabel = UIButton.Create(TransferUnpressed, "button_confirm", TransferUnpressed.RectInLCS, string.Empty, UnpressedLabelStyle, onClick);
		// Gives m_BalloonType and the balloon visibility a defined start before UpdateVal runs.
		ShowPressValue();
		SliderEmpty = null;
		SliderFull = UIImage.Create(SliderFullClip, "slider_full", SliderFullRect, SliderFullStyle);
		// Fills the labels and fill rects without playing the tick sound during construction.
		UpdateVal(_UpdateSlider: true, _MuteSound: true);
		TransferUnpressed.TouchOffset = TouchOffset;
		TransferUnpressedLabel.TouchOffset = TouchOffset;
		Hide();
	}

	/// <summary>
	/// Re-applies every subclass rect after a resize. Each child is null-checked because it may not
	/// exist yet.
	/// </summary>
	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Background.IsNotNULL())
		{
			m_Background.Rect = BackgroundRect;
		}
		if (m_Min.IsNotNULL())
		{
			m_Min.Rect = MinValueRect;
		}
		if (m_Max.IsNotNULL())
		{
			m_Max.Rect = MaxValueRect;
		}
		if (m_SliderEmpty.IsNotNULL())
		{
			m_SliderEmpty.Rect = SliderEmptyRect;
		}
		if (SliderFullClip.IsNotNULL())
		{
			SliderFullClip.Rect = SliderFullClipRect;
		}
		if (Slider.IsNotNULL())
		{
			Slider.ResizeControl(SliderRect);
		}
		if (TransferPressed.IsNotNULL())
		{
			TransferPressed.Rect = TransferPressedRect;
		}
		if (m_TransferPressedLeft.IsNotNULL())
		{
			m_TransferPressedLeft.Rect = ValueRectLeft;
		}
		if (m_TransferPressedRight.IsNotNULL())
		{
			m_TransferPressedRight.Rect = ValueRectRight;
		}
		if (TransferPressedLabel.IsNotNULL())
		{
			TransferPressedLabel.Rect = TransferPressed.RectInLCS;
		}
		if (TransferAllIn.IsNotNULL())
		{
			TransferAllIn.Rect = TransferPressedRect;
		}
		if (m_TransferAllInLeft.IsNotNULL())
		{
			m_TransferAllInLeft.Rect = ValueRectLeft;
		}
		if (m_TransferAllInRight.IsNotNULL())
		{
			m_TransferAllInRight.Rect = ValueRectRight;
		}
		if (TransferAllInLabel.IsNotNULL())
		{
			TransferAllInLabel.Rect = TransferPressed.RectInLCS;
		}
		if (m_TransferUnpressed.IsNotNULL())
		{
			m_TransferUnpressed.Rect = TransferUnpressed.RectInLCS;
		}
		if (TransferUnpressedLabel.IsNotNULL())
		{
			TransferUnpressedLabel.Rect = TransferUnpressed.RectInLCS;
		}
		if (SliderFull.IsNotNULL())
		{
			SliderFull.Rect = SliderFullRect;
		}
	}

	/// <summary>
	/// Requires Max strictly greater than Min. Otherwise it logs and returns, leaving the control
	/// as it was.
	/// </summary>
	public void Show(double _Min, double _Max, double _DefaultVal, bool _MaxIsAllMoney = true)
	{
		if (!(_Max > _Min))
		{
			Print.LogError("Incorrect min/max values! Min: " + _Min + " Max: " + _Max);
			return;
		}
		// The state is reset before Min and Max change, so the Initial balloon logic still sees
		// the previous range.
		CurrentState = State.Initial;
		Min = _Min;
		Max = _Max;
		MaxIsAllMoney = _MaxIsAllMoney;
		// The default value is stored as given, without clamping. The slider is then forced to the
		// matching position.
		Val = _DefaultVal;
		Slider.SetValueForced(ValToPercent(_DefaultVal));
		m_Min.Text = "$" + Utility.CashToCompactString(Min);
		m_Max.Text = "$" + Utility.CashToCompactString(Max);
		SliderFullClip.Rect = SliderFullClipRect;
		base.gameObject.SetActive(value: true);
		UpdateVal(_UpdateSlider: true, _MuteSound: false);
	}

	/// <summary>
	/// Screen position on the slider for an amount, mapped through the same square-root curve as
	/// the thumb.
	/// </summary>
	public Vector2 CenterForValue(double _Value)
	{
		return Slider.CenterForValue(ValToPercent(_Value));
	}

	/// <summary>
	/// Clamps to [Min, Max]. For example, with Min 100, Max 1000 and newVal 1500, Val becomes 1000.
	/// It also stops any pending auto-confirm.
	/// </summary>
	public virtual void UpdateVal(double newVal, bool _UpdateSlider = true)
	{
		Val = newVal;
		m_DeadlineTime = null;
		if (Val > Max)
		{
			Val = Max;
		}
		if (Val < Min)
		{
			Val = Min;
		}
		UpdateVal(_UpdateSlider, _MuteSound: false);
	}

	/// <summary>
	/// Resets the external confirm button to its initial text and white colour, because Update may
	/// have left it pulsing.
	/// </summary>
	public void Hide()
	{
		base.gameObject.SetActive(value: false);
		if (m_ConfirmButton.IsNotNULL())
		{
			m_ConfirmButton.Text = (ConfirmButtonUpperCase ? Language.Get(InitialRaiseButtonLanguageKey).ToUpperInvariant() : Language.Get(InitialRaiseButtonLanguageKey));
			m_ConfirmButton.TextColor = Color.white;
		}
		if (m_Hide != null)
		{
			m_Hide();
		}
	}

	public override UIEventType SupportEvents => base.SupportEvents | UIEventType.TouchUp | UIEventType.TouchDown;

	/// <summary>
	/// TouchMove tracks whether the finger has left the acceptable zone. On TouchUp, leaving the
	/// zone means cancel, and in Fast state staying inside means confirm.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		switch (_Event.Type)
		{
		case UIEventType.TouchMove:
			m_TransferHidden = !IsPositionAcceptable(_Event.Position);
			UpdateTransferVisibility();
			break;
		case UIEventType.TouchUp:
			if (m_TransferHidden)
			{
				if (this.IsNotNULL())
				{
					Hide();
				}
			}
			else if (m_State == State.Fast)
			{
				Confirm();
			}
			break;
		}
		// In Normal state, a touch-down outside the zone or on the external confirm button is
		// neither forwarded nor consumed, so that button can take it. Every other event goes to
		// the base handler.
		if (m_State != State.Normal || _Event.Type != UIEventType.TouchDown || (IsPositionAcceptable(_Event.Position) && (m_ConfirmButton.IsNULL() || !m_ConfirmButton.RectInWCS.Contains(_Event.Position))))
		{
			base.OnProcessEvent(_Event);
			if (m_State != State.Normal)
			{
				return;
			}
			// In Normal state, a touch-down inside takes hot control. A later touch-up while still
			// holding it closes the control without confirming.
			switch (_Event.Type)
			{
			case UIEventType.TouchDown:
				UIRender.HotControl = UniqueID;
				UseEvent(_Event);
				break;
			case UIEventType.TouchUp:
				if (UIRender.HotControl == UniqueID)
				{
					Hide();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Runs the Normal-state countdown each frame. The confirm button stays white for the first
	/// second, pulses during the last two, then Confirm fires.
	/// </summary>
	private void Update()
	{
		if (m_DeadlineTime.HasValue && m_State == State.Normal)
		{
			float timeLeft = m_DeadlineTime.Value - Time.time;
			float pulseDuration = 2f;
			if (timeLeft <= 0f)
			{
				Confirm();
				return;
			}
			if (timeLeft < pulseDuration)
			{
				// Alpha is 1 + cos(20·e²), where e is the time elapsed in the pulse window. At e =
				// 0 it is 2. At e ≈ 0.35, 20·0.1225 ≈ 2.45, giving about 0.23. The flashing speeds
				// up as e grows.
				Color textColor = new Color(1f, 1f, 1f, 1f + Mathf.Cos(20f * Mathf.Pow(pulseDuration - timeLeft, 2f)));
				if (m_ConfirmButton.IsNotNULL())
				{
					m_ConfirmButton.TextColor = textColor;
				}
				return;
			}
			if (m_ConfirmButton.IsNotNULL())
			{
				m_ConfirmButton.TextColor = Color.white;
			}
		}
	}

	/// <summary>
	/// The pressed and all-in balloons need both a matching m_BalloonType and m_TransferHidden to
	/// be false. The unpressed balloon is handled only by ShowValue.
	/// </summary>
	private void UpdateTransferVisibility()
	{
		if (Slider.IsNULL())
		{
			Print.LogError("Slider is null!");
		}
		else
		{
			Slider.Control.gameObject.SetActive(!m_TransferHidden);
		}
		if (SliderFull.IsNotNULL())
		{
			SliderFull.gameObject.SetActive(!m_TransferHidden);
			SliderFull.Rect = SliderFullRect;
		}
		if (SliderFullClip.IsNotNULL())
		{
			SliderFullClip.gameObject.SetActive(!m_TransferHidden);
			SliderFullClip.Rect = SliderFullClipRect;
		}
		if (TransferPressed.IsNotNULL())
		{
			TransferPressed.gameObject.SetActive(m_BalloonType == BalloonType.Pressed && !m_TransferHidden);
		}
		if (TransferAllIn.IsNotNULL())
		{
			TransferAllIn.gameObject.SetActive(m_BalloonType == BalloonType.AllIn && !m_TransferHidden);
		}
	}

	/// <summary>
	/// Accepts a vertical band the control's width, reaching one control height above and below it.
	/// It also accepts a horizontal band twice as wide, which reaches one width to the right when
	/// the left screen gap is larger than the right gap, and one width to the left otherwise.
	/// </summary>
	private bool IsPositionAcceptable(Vector2 _Position)
	{
		Rect rectInWCS = RectInWCS;
		return new Rect(rectInWCS.x, rectInWCS.y - rectInWCS.height, rectInWCS.width, rectInWCS.height * 3f).Contains(_Position) || new Rect((rectInWCS.x > UICamera.width - rectInWCS.xMax) ? rectInWCS.x : (rectInWCS.x - rectInWCS.width), rectInWCS.y, rectInWCS.width * 2f, rectInWCS.height).Contains(_Position);
	}

	/// <summary>
	/// Squares the fraction before interpolating, which gives finer steps near Min. With Min 100
	/// and Max 1100, 0.5 becomes 0.25, giving 350.
	/// </summary>
	private double PercentToVal(double _Percent)
	{
		_Percent = Math.Pow(_Percent, 2.0);
		return Min * (1.0 - _Percent) + Max * _Percent;
	}

	/// <summary>
	/// Inverse of PercentToVal, using a square root. With Min 100 and Max 1100, 350 gives fraction
	/// 0.25 and returns 0.5. A near-zero range is treated as fraction 1 to avoid dividing by zero.
	/// </summary>
	private double ValToPercent(double _Val)
	{
		double range = Max - Min;
		double fraction = Mathf.Approximately(0f, (float)range) ? 1.0 : ((_Val - Min) / range);
		return Math.Pow(fraction, 0.5);
	}

	/// <summary>
	/// Releases hot control, then hides before reporting the rounded amount.
	/// </summary>
	private void Confirm()
	{
		UIRender.HotControl = 0;
		if (this.IsNotNULL())
		{
			Hide();
		}
		if (m_Confirm != null)
		{
			m_Confirm(RoundedAmount);
		}
	}

	/// <summary>
	/// Activates exactly one balloon. The AllIn case rebuilds the star container and restarts the
	/// glow. The other cases stop the glow by its method name, which matches how it is started.
	/// </summary>
	private void ShowValue(BalloonType _balloontype)
	{
		// At Max with MaxIsAllMoney set, requests for any other balloon are ignored, so the all-in
		// balloon stays.
		if (PercentValue == 0.0 && _balloontype != BalloonType.AllIn && MaxIsAllMoney)
		{
			return;
		}
		m_BalloonType = _balloontype;
		TransferUnpressed.gameObject.SetActive(_balloontype == BalloonType.Unpressed);
		TransferPressed.gameObject.SetActive(_balloontype == BalloonType.Pressed);
		TransferAllIn.gameObject.SetActive(_balloontype == BalloonType.AllIn);
		switch (_balloontype)
		{
		case BalloonType.Unpressed:
			TransferUnpressed.Rect = TransferUnpressedRect;
			TransferUnpressedLabel.Text = TransferPressedLabel.Text;
			StopCoroutine("ProduceGlow");
			break;
		case BalloonType.Pressed:
			StopCoroutine("ProduceGlow");
			break;
		case BalloonType.AllIn:
			if (m_AllinStars.IsNotNULL())
			{
				m_AllinStars.Remove();
			}
			m_AllinStars = Create(TransferAllIn, "AllIn_stars", TransferAllIn.RectInLCS);
			StartCoroutine(nameof(ProduceGlow));
			break;
		}
		UpdateTransferVisibility();
	}

	private void ShowPressValue()
	{
		ShowValue(BalloonType.Pressed);
	}

	private void ShowUnpressValue()
	{
		ShowValue(BalloonType.Unpressed);
	}

	/// <summary>
	/// Refreshes labels, sounds, fill rects and, optionally, the slider from the current Val. It
	/// skips the slider when the change came from the slider itself.
	/// </summary>
	protected void UpdateVal(bool _UpdateSlider = true, bool _MuteSound = false)
	{
		if (this.IsNULL())
		{
			Print.LogError("this is null!");
			return;
		}
		if (PercentValue == 0.0 && MaxIsAllMoney)
		{
			TransferAllInLabel.Text = (ShowMaxTransfer ? Language.Get("GENERAL_MAX") : Language.Get("POKER_PLAYER_ALL_IN"));
			TransferAllIn.Rect = TransferPressedRect;
			// The MaxBet sound plays only when switching into the all-in balloon, and never during
			// Initial.
			if (CurrentState != State.Initial && m_BalloonType != BalloonType.AllIn)
			{
				SoundManager.instance.PlaySfx2D("MaxBet", -1f);
			}
			ShowValue(BalloonType.AllIn);
		}
		else
		{
			string text = Utility.StringFormat(Language.Get(RaiseValueKey), Utility.ToDisplayCurrencyString(RoundedAmount, _ShortenedM: true));
			// A tick plays only when the label text actually changes, sound is not muted, and more
			// than CLICK_SOUND_DELAY has passed since the last tick.
			if (!_MuteSound && TransferPressedLabel.Text != text && Time.time > m_LastClickSound + CLICK_SOUND_DELAY)
			{
				SoundManager.instance.PlaySfx2D("RaiseControlTick", -1f);
				m_LastClickSound = Time.time;
			}
			TransferPressedLabel.Text = text;
			TransferPressed.Rect = TransferPressedRect;
			TransferUnpressedLabel.Text = text;
			TransferUnpressed.Rect = TransferUnpressedRect;
			if (m_ConfirmButton.IsNotNULL())
			{
				m_ConfirmButton.TextColor = Color.white;
			}
		}
		SliderFullClip.Rect = SliderFullClipRect;
		SliderFull.Rect = SliderFullRect;
		if (_UpdateSlider)
		{
			Slider.Value = ValToPercent(Val);
		}
	}

	/// <summary>
	/// For ALLIN_GLOWING_FRAME_DURATION seconds, spawns one animated star about every 0.05 s,
	/// roughly 20 in total. The stars are placed in the all-in balloon rect shrunk by a fixed
	/// inset, under m_AllinStars, so the next AllIn call removes them.
	/// </summary>
	private IEnumerator ProduceGlow()
	{
		float startTime = Time.time;
		while (Time.time < startTime + ALLIN_GLOWING_FRAME_DURATION)
		{
			Rect starRect = new RectOffset(6, 10, 4, 25).Remove(TransferAllIn.RectInLCS);
			UIWinStar.Create(m_AllinStars, "star", starRect, UIRender.GetStyle("game_opponent_start").SpriteSize).StartAnimation(0f);
			yield return new WaitForSeconds(ALLIN_GLOWING_FRAME_STAR_APPEARING_DELAY);
		}
	}
}
