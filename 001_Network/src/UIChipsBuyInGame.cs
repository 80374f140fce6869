using System;
using UnityEngine;

/// <summary>
/// The buy-in picker shown before a seat is taken (or to add chips): the amount between the
/// table's minimum buy-in and what the player can bring (at most the table's maximum), changed in
/// steps or set to the minimum or the maximum, the auto-rebuy choice, and Buy / Cancel.
/// </summary>
public class UIChipsBuyInGame : UIDialogNotificationContent
{
	#region Constants

	private const int STEPS = 10;
	private const float ROW_HEIGHT = 56f;
	private const float SMALL_BUTTON_WIDTH = 72f;

	#endregion

	#region Fields

	private Action<long, bool> m_Success;
	private Action m_Fail;
	private TableInfo m_Info;
	private double m_Balance;
	private long m_Min;
	private long m_Max;
	private long m_Step;
	private long m_Amount;
	private bool m_AutoRebuy;
	private bool m_Answered;
	private UIText m_AmountText;

	#endregion

	#region Properties

	/// <summary>The amount picked.</summary>
	public long Amount { get { return m_Amount; } }

	/// <summary>The smallest amount.</summary>
	public long Min { get { return m_Min; } }

	/// <summary>The largest amount.</summary>
	public long Max { get { return m_Max; } }

	/// <summary>Auto-rebuy is chosen.</summary>
	public bool AutoRebuy { get { return m_AutoRebuy; } }

	protected override Action<Rect> CreateBannerNode
	{
		get
		{
			return (Rect _Rect) => CreateBanner(this, _Rect, BannerColor.Blue, Language.Get("BUY_IN_TITLE"), m_Info != null ? m_Info.BlindsToString() : null);
		}
	}

	protected override Func<Rect, Rect> CreateInnerContentNode
	{
		get { return CreatePicker; }
	}

	protected override Func<Rect, Rect> CreateButtonsNode
	{
		get
		{
			return (Rect _Rect) => CreateButtons(this, _Rect, new UIContentButton[]
			{
				new UIContentButton { Text = Language.Get("BUTTON_CANCEL"), Type = UIContentButton.ButtonType.Neutral, Delegate = Cancel, HotKey = KeyCode.Escape },
				new UIContentButton { Text = Language.Get("BUY_IN_BUTTON"), Type = UIContentButton.ButtonType.Positive, Delegate = Buy, HotKey = KeyCode.Return },
			});
		}
	}

	#endregion

	#region Creation

	public static UIChipsBuyInGame Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action<long, bool> _Success, Action _Fail, TableInfo _Info, double _Balance, bool _AutoRebuyEnabled)
	{
		UIChipsBuyInGame content = UITools.CreateObject<UIChipsBuyInGame>(_Group, _ID);
		content.m_Success = _Success;
		content.m_Fail = _Fail;
		content.m_Info = _Info;
		content.m_Balance = _Balance;
		content.m_AutoRebuy = _AutoRebuyEnabled;
		content.SetRange();
		content.Create(_Rect, _Close);
		return content;
	}

	private void SetRange()
	{
		long min = m_Info != null && m_Info.Buyin != null ? m_Info.Buyin.MinBuyin : 0;
		long max = m_Info != null && m_Info.Buyin != null ? m_Info.Buyin.MaxBuyin : min;
		m_Min = min;
		m_Max = Math.Max(min, (long)Math.Min((double)max, Math.Floor(m_Balance)));
		m_Step = Math.Max(1, (m_Max - m_Min) / STEPS);

		// The table's suggested buy-in when it has one, else the minimum.
		long wanted = m_Info != null && m_Info.YourBuyIn > 0 ? (long)m_Info.YourBuyIn : m_Min;
		m_Amount = Clamp(wanted);
	}

	private Rect CreatePicker(Rect _Rect)
	{
		float y = _Rect.y;

		UIText.Create(this, "range", new Rect(_Rect.x, y, _Rect.width, 28f),
			m_Min.ToDisplayCurrencyString(true) + " - " + m_Max.ToDisplayCurrencyString(true), UIRender.GetStyle("notification_text"));
		y += 32f;

		float amountWidth = _Rect.width - 4f * (SMALL_BUTTON_WIDTH + SPACING);
		float x = _Rect.x;
		UIButton.Create(this, "min", new Rect(x, y, SMALL_BUTTON_WIDTH, ROW_HEIGHT), Language.Get("GENERAL_MIN"), UIRender.GetStyle("buyin_button"), () => SetAmount(m_Min));
		x += SMALL_BUTTON_WIDTH + SPACING;
		UIButton.Create(this, "less", new Rect(x, y, SMALL_BUTTON_WIDTH, ROW_HEIGHT), "-", UIRender.GetStyle("buyin_button"), () => SetAmount(m_Amount - m_Step));
		x += SMALL_BUTTON_WIDTH + SPACING;
		m_AmountText = UIText.Create(this, "amount", new Rect(x, y, amountWidth, ROW_HEIGHT), m_Amount.ToDisplayCurrencyString(true), UIRender.GetStyle("buyin_amount"));
		x += amountWidth + SPACING;
		UIButton.Create(this, "more", new Rect(x, y, SMALL_BUTTON_WIDTH, ROW_HEIGHT), "+", UIRender.GetStyle("buyin_button"), () => SetAmount(m_Amount + m_Step));
		x += SMALL_BUTTON_WIDTH + SPACING;
		UIButton.Create(this, "max", new Rect(x, y, SMALL_BUTTON_WIDTH, ROW_HEIGHT), Language.Get("GENERAL_MAX"), UIRender.GetStyle("buyin_button"), () => SetAmount(m_Max));
		y += ROW_HEIGHT + SPACING;

		UIToggle.Create(this, "auto_rebuy", new Rect(_Rect.x, y, _Rect.width, 40f), m_AutoRebuy, Language.Get("BUY_IN_AUTO_REBUY"), UIRender.GetStyle("buyin_toggle"), (bool _Value) => m_AutoRebuy = _Value);
		y += 40f;

		return new Rect(_Rect.x, _Rect.y, _Rect.width, y - _Rect.y);
	}

	#endregion

	#region Methods

	/// <summary>Sets the amount (kept between the minimum and the maximum).</summary>
	public void SetAmount(long _Amount)
	{
		m_Amount = Clamp(_Amount);
		if (m_AmountText.IsNotNULL())
			m_AmountText.Text = m_Amount.ToDisplayCurrencyString(true);
	}

	/// <summary>Buys in for the amount picked.</summary>
	public void Buy()
	{
		if (m_Answered)
			return;
		m_Answered = true;
		if (m_Success != null)
			m_Success(m_Amount, m_AutoRebuy);
	}

	/// <summary>Gives up the buy-in.</summary>
	public void Cancel()
	{
		if (m_Answered)
			return;
		m_Answered = true;
		if (m_Fail != null)
			m_Fail();
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Closing the dialog any other way counts as giving up.
		if (!m_Answered)
		{
			m_Answered = true;
			if (m_Fail != null)
				m_Fail();
		}
	}

	private long Clamp(long _Amount)
	{
		return Math.Max(m_Min, Math.Min(m_Max, _Amount));
	}

	#endregion
}
