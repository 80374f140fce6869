using System;
using UnityEngine;
using Network.Packets;

/// <summary>
/// The content of the "send chips" dialog (UIDialogChipsSend): to whom, the amount chosen with
/// minus and plus buttons between the minimum (1000) and the most that may be sent today (the
/// server's limit, no more than the balance), and Send, which transfers it (TRANSFER) and runs
/// the success action, or Cancel, which runs the fail action.
/// </summary>
public class UIChipsSend : UIDialogNotificationContent
{
	#region Constants

	public const double MIN_AMOUNT = 1000;

	private const float AMOUNT_HEIGHT = 60f;

	#endregion

	#region Fields

	private Action m_Success;
	private Action m_Fail;
	private PlayerInfo m_Player;
	private double m_Max;
	private double m_Amount;
	private UIText m_AmountText;

	#endregion

	#region Static

	/// <summary>The store sells chips here: the dialog may offer to buy more.</summary>
	public static bool CanBuyChips
	{
		get { return PaymentManager.instance != null && PaymentManager.instance.IsSupported != false; }
	}

	public static UIChipsSend Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action _Success, Action _Fail, PlayerInfo _Player, long _Limit)
	{
		UIChipsSend content = UITools.CreateObject<UIChipsSend>(_Group, _ID);
		content.m_Success = _Success;
		content.m_Fail = _Fail;
		content.m_Player = _Player;
		double balance = Account.instance.Info != null ? Account.instance.Info.RealAmount : 0;
		content.m_Max = Math.Max(MIN_AMOUNT, Math.Min(_Limit, balance));
		content.m_Amount = MIN_AMOUNT;
		content.Create(_Rect, _Close);
		return content;
	}

	#endregion

	#region Properties

	/// <summary>The amount to send.</summary>
	public double Amount
	{
		get { return m_Amount; }
	}

	#endregion

	#region Parts

	protected override Action<Rect> CreateBannerNode
	{
		get
		{
			return (Rect _Rect) => CreateBanner(this, _Rect, BannerColor.Blue, Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"),
				m_Player != null ? m_Player.Nick : null);
		}
	}

	protected override Func<Rect, Rect> CreateTextsNode
	{
		get
		{
			return (Rect _Rect) =>
			{
				Rect texts = CreateTexts(null, Utility.StringFormat(Language.Get("DIALOG_CHIPS_TRANSFER_TEXT"),
					MIN_AMOUNT.ToDisplayCurrencyString(), m_Max.ToDisplayCurrencyString()))(this, _Rect);

				// The amount between its minus and plus buttons.
				float y = texts.yMax + 10f;
				UIButton.Create(this, "minus", new Rect(_Rect.x, y, AMOUNT_HEIGHT, AMOUNT_HEIGHT), "-", UIContentButton.ButtonType.Neutral.ToStyle(), () => Step(-1));
				m_AmountText = UIText.Create(this, "amount", new Rect(_Rect.x + AMOUNT_HEIGHT, y, _Rect.width - AMOUNT_HEIGHT * 2f, AMOUNT_HEIGHT),
					m_Amount.ToDisplayCurrencyString(), UIRender.GetStyle("notification_title"));
				UIButton.Create(this, "plus", new Rect(_Rect.xMax - AMOUNT_HEIGHT, y, AMOUNT_HEIGHT, AMOUNT_HEIGHT), "+", UIContentButton.ButtonType.Neutral.ToStyle(), () => Step(1));
				return new Rect(_Rect.x, _Rect.y, _Rect.width, y + AMOUNT_HEIGHT - _Rect.y);
			};
		}
	}

	protected override Func<Rect, Rect> CreateButtonsNode
	{
		get
		{
			return (Rect _Rect) => CreateButtons(this, _Rect, new UIContentButton[]
			{
				new UIContentButton { Text = Language.Get("GENERAL_CANCEL"), Type = UIContentButton.ButtonType.Neutral, Delegate = m_Fail },
				new UIContentButton { Text = Language.Get("DIALOG_CHIPS_TRANSFER_SEND"), Type = UIContentButton.ButtonType.Positive, Delegate = Send },
			});
		}
	}

	#endregion

	#region Private

	/// <summary>Changes the amount by a tenth of the range (at least the minimum), within the range.</summary>
	private void Step(int _Direction)
	{
		double step = Math.Max(MIN_AMOUNT, Math.Round((m_Max - MIN_AMOUNT) / 10 / MIN_AMOUNT) * MIN_AMOUNT);
		m_Amount = Math.Min(m_Max, Math.Max(MIN_AMOUNT, m_Amount + step * _Direction));
		if (m_AmountText.IsNotNULL())
			m_AmountText.Text = m_Amount.ToDisplayCurrencyString();
	}

	private void Send()
	{
		if (m_Player == null)
			return;
		Action success = m_Success;
		Action fail = m_Fail;
		UIProcessing.Instantiate();
		GameClient.instance.Send(new Transfer(m_Player.ID, (long)m_Amount,
			() =>
			{
				UIProcessing.DestroyInstance();
				if (success != null) success();
			},
			(string _Error) =>
			{
				UIProcessing.DestroyInstance();
				UIDialogText.Instantiate("error_chips", Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"), _Error, true, UIDialog.BehaviourType.HideIfHidden, false);
				if (fail != null) fail();
			},
			() => UIProcessing.DestroyInstance()));
	}

	#endregion
}
