using UnityEngine;

/// <summary>
/// A blackjack seat's portrait: the base portrait (avatar, nick, money, timer, confirm mark,
/// winner glow, gift) plus the seat's last action (hit, stand, ...) and the money change popup
/// after a payout.
/// </summary>
public class GUIPlayerViewPortraitBlackjack : GUIPlayerViewPortrait
{
	#region Fields

	private Blackjack m_Table;
	private UILabel m_StateLabel;
	private UILabel m_MoneyChangedLabel;
	private float m_MoneyChangedUntil;
	private bool m_MuteProgress;

	#endregion

	#region Properties

	/// <summary>The blackjack table; other table kinds are refused with a log.</summary>
	public override Table Table
	{
		get { return m_Table; }
		protected set
		{
			Blackjack blackjack = value as Blackjack;
			if (blackjack == null && value != null)
				Print.LogError("GUIPlayerViewPortraitBlackjack.Table should be of type Blackjack!");
			else
				m_Table = blackjack;
		}
	}

	protected override bool HasConfirmView { get { return true; } }

	protected override float GiftViewOffs { get { return ViewRect.center.y; } }

	/// <summary>The last action the seat took, None for nothing shown.</summary>
	public BlackjackPlayerAction State { get; private set; }

	/// <summary>True hides the decision progress (timer) of this seat: a running timer stops.</summary>
	public bool MuteProgress
	{
		get { return m_MuteProgress; }
		set
		{
			m_MuteProgress = value;
			if (value && TimeoutRunning)
				StopTimeout();
		}
	}

	/// <summary>The last money change shown (the payout), 0 when none shows.</summary>
	public double MoneyChanged { get; private set; }

	#endregion

	#region Create

	public static GUIPlayerViewPortraitBlackjack Instantiate(UINode _Group, Rect _Rect, Blackjack _Table, PlayerBlackjack _Player, PlayerViewOrientation _Orientation = PlayerViewOrientation.Left)
	{
		GUIPlayerViewPortraitBlackjack view = UITools.CreateObject<GUIPlayerViewPortraitBlackjack>(_Group, "PlayerView_" + (_Player != null ? _Player.PlaceIndex : -1));
		view.Create(_Rect, _Table, _Player, true, _Orientation, true);
		view.CreateBlackjackParts();
		return view;
	}

	private void CreateBlackjackParts()
	{
		Rect r = RectInLCS;
		m_StateLabel = UILabel.Create(this, "state", new Rect(r.x, r.y - 22f, r.width, 20f), string.Empty, UIRender.GetStyle("blackjack_player_state"));
		m_MoneyChangedLabel = UILabel.Create(this, "money_changed", new Rect(r.x, r.y - 44f, r.width, 20f), string.Empty, UIRender.GetStyle("blackjack_player_money_changed"));
	}

	#endregion

	#region Blackjack view

	/// <summary>Shows the seat's last action (None clears it).</summary>
	public void SetState(BlackjackPlayerAction _Action)
	{
		State = _Action;
		if (m_StateLabel != null)
			m_StateLabel.Text = StateText(_Action);
	}

	/// <summary>Pops up the money won (_Amount) over the portrait for two seconds.</summary>
	public void ShowMoneyChanged(double _Amount)
	{
		MoneyChanged = _Amount;
		m_MoneyChangedUntil = Time.time + 2f;
		if (m_MoneyChangedLabel != null)
			m_MoneyChangedLabel.Text = (_Amount >= 0 ? "+" : string.Empty) + Utility.CashToCompactString((long)_Amount);
	}

	protected override void UpdateView()
	{
		PlayerBlackjack player = Player as PlayerBlackjack;
		if (player != null && player.BjInfo != null)
			SetConfirm(player.BjInfo.Confirmed);
		base.UpdateView();

		if (m_MoneyChangedUntil > 0 && Time.time >= m_MoneyChangedUntil)
		{
			m_MoneyChangedUntil = 0;
			MoneyChanged = 0;
			if (m_MoneyChangedLabel != null) m_MoneyChangedLabel.Text = string.Empty;
		}
	}

	protected override double GetDisplayMoneyTargetValue()
	{
		if (Player == null || Player.Leave) return 0.0;
		switch (CurrDisplayMoneyMode)
		{
			case GUIPlayerView.CurrentDisplayMoneyMode.LastWin:
				return Player.LastWin;
			case GUIPlayerView.CurrentDisplayMoneyMode.TotalBet:
				PlayerBlackjack player = Player as PlayerBlackjack;
				return player == null ? 0.0 : player.GetTotalBetForAllHands();
		}
		return Player.Money;
	}

	protected override Color GetDisplayMoneyColor()
	{
		if (Player != null && !Player.Leave && CurrDisplayMoneyMode == GUIPlayerView.CurrentDisplayMoneyMode.LastWin)
			return WinColor;
		return DefaultColor;
	}

	private static string StateText(BlackjackPlayerAction _Action)
	{
		if (_Action == BlackjackPlayerAction.None) return string.Empty;
		return Language.Get("BLACKJACK_ACTION_" + _Action.ToString().ToUpperInvariant());
	}

	#endregion
}
