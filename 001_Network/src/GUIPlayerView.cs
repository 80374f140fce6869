using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The view of a seated player at a table: background, avatar, nick, the money shown (what the
/// player has, the last win or the total bet, counted up or down towards the new value), the gift,
/// and the winner frame. Views fade in when they appear, can be faded out and in by their table
/// (e.g. while the seat moves) and follow a fade set from outside (camera moves).
/// </summary>
public abstract class GUIPlayerView : UINode
{
	#region Nested types

	/// <summary>Which amount the money line shows.</summary>
	public enum CurrentDisplayMoneyMode { InGame, LastWin, TotalBet }

	#endregion

	#region Constants

	private const float APPEAR_TIME = 0.3f;
	private const float MONEY_COUNT_TIME = 0.5f;
	private const float WINNER_TIME = 3f;
	private const float GIFT_SIZE = 40f;

	#endregion

	#region Fields

	protected float m_DefaultWidth = 120f;
	protected float m_DefaultHeight = 160f;
	protected float m_DefaultAvatarOffset = 0f;
	protected UIStyle m_BackgroundStyle;

	/// <summary>The node that holds background, avatar, nick and money.</summary>
	protected UINode m_PlayerView;
	/// <summary>The node for the game's own parts (cards, chips, badges).</summary>
	protected UINode m_ContentNode;
	protected UINode m_Avatar;
	protected UIText m_NameView;
	protected UIText m_MoneyView;
	protected UINode m_WinnerFrame;
	protected UINode m_GiftView;
	protected UIPlayerGiftView m_Gift;

	private PlayerBase m_Player;
	private Table m_Table;
	private bool m_ShowOwnPlayer;
	private bool m_EnableGiftButton;
	private CurrentDisplayMoneyMode m_DisplayMoneyMode = CurrentDisplayMoneyMode.InGame;
	private double m_DisplayedMoney;
	private double m_MoneyFrom;
	private float m_MoneyStartTime = -1f;
	private double m_MoneyTarget;
	private bool m_Winner;
	private float m_WinnerEndTime = -1f;
	private UIText m_WinnerText;
	private bool m_ShiftGiftView;
	private float m_FadePhase = 1f;
	private bool m_Visibility = true;
	private Coroutine m_AppearRoutine;

	#endregion

	#region Properties

	/// <summary>The player shown.</summary>
	public PlayerBase Player { get { return m_Player; } protected set { m_Player = value; } }

	/// <summary>The table the view belongs to; the games' views accept only their own tables.</summary>
	public virtual Table Table { get { return m_Table; } protected set { m_Table = value; } }

	/// <summary>The side of the table the seat is on (the view is laid out towards the centre).</summary>
	public PlayerViewOrientation Orientation { get; protected set; }

	/// <summary>The rect of the whole view in its own coordinates.</summary>
	public Rect ViewRect { get { return new Rect(0f, 0f, RectInLCS.width, RectInLCS.height); } }

	/// <summary>Where the avatar stands.</summary>
	protected virtual Rect AvatarRect
	{
		get
		{
			float size = Mathf.Min(RectInLCS.width, RectInLCS.height * 0.6f);
			return new Rect((RectInLCS.width - size) / 2f, 0f, size, size);
		}
	}

	/// <summary>Where the nick stands.</summary>
	protected virtual Rect NameRect
	{
		get
		{
			Rect avatar = AvatarRect;
			return new Rect(0f, avatar.yMax, RectInLCS.width, (RectInLCS.height - avatar.yMax) / 2f);
		}
	}

	/// <summary>Where the money line stands.</summary>
	protected virtual Rect MoneyRect
	{
		get
		{
			Rect name = NameRect;
			return new Rect(0f, name.yMax, RectInLCS.width, name.height);
		}
	}

	/// <summary>The height at which the gift stands beside the avatar.</summary>
	protected virtual float GiftViewOffs { get { return AvatarRect.yMin; } }

	/// <summary>Where the gift stands: beside the avatar, towards the table's centre.</summary>
	protected Rect GiftViewRect
	{
		get
		{
			Rect avatar = AvatarRect;
			float x = Orientation == PlayerViewOrientation.Left ? avatar.xMax : avatar.xMin - GIFT_SIZE;
			float y = GiftViewOffs - GIFT_SIZE / 2f + (m_ShiftGiftView ? -GIFT_SIZE : 0f);
			return new Rect(x, y, GIFT_SIZE, GIFT_SIZE);
		}
	}

	/// <summary>The gift moves up (out of the way of cards shown over the avatar).</summary>
	protected bool ShiftGiftView
	{
		get { return m_ShiftGiftView; }
		set
		{
			if (m_ShiftGiftView == value)
				return;
			m_ShiftGiftView = value;
			if (m_GiftView.IsNotNULL())
				m_GiftView.Rect = GiftViewRect;
		}
	}

	/// <summary>The node a gift for this player flies to.</summary>
	public UINode GiftView { get { return m_GiftView; } }

	/// <summary>The amount the money line shows.</summary>
	public CurrentDisplayMoneyMode CurrDisplayMoneyMode
	{
		get { return m_DisplayMoneyMode; }
		set
		{
			if (m_DisplayMoneyMode == value)
				return;
			m_DisplayMoneyMode = value;
			m_DisplayedMoney = GetDisplayMoneyTargetValue();
			m_MoneyTarget = m_DisplayedMoney;
			m_MoneyStartTime = -1f;
			UpdateMoneyView();
		}
	}

	/// <summary>The colour of the money line in the normal case.</summary>
	public Color DefaultColor { get { return Color.white; } }

	/// <summary>The colour of the money line for a win.</summary>
	public Color WinColor { get { return new Color(1f, 0.85f, 0.2f, 1f); } }

	/// <summary>The winner frame is shown.</summary>
	public bool Winner
	{
		get { return m_Winner; }
		protected set
		{
			m_Winner = value;
			if (m_WinnerFrame.IsNotNULL())
				m_WinnerFrame.gameObject.SetActive(value);
			if (!value)
				m_WinnerEndTime = -1f;
		}
	}

	/// <summary>The view is still fading in after it appeared.</summary>
	public bool AppearingEffectInProgress { get; private set; }

	/// <summary>The view shows a player who is still at the table.</summary>
	public bool IsValid { get { return m_Player != null && !m_Player.Leave && !Destroying; } }

	/// <summary>The fade set from outside (1 shown, 0 hidden).</summary>
	public float FadePhase { get { return m_FadePhase; } }

	/// <summary>The view is shown (its seat is visible).</summary>
	public bool Visibility
	{
		get { return m_Visibility; }
		set
		{
			if (m_Visibility == value)
				return;
			m_Visibility = value;
			if (m_PlayerView.IsNotNULL())
				m_PlayerView.gameObject.SetActive(value);
			if (m_ContentNode.IsNotNULL())
				m_ContentNode.gameObject.SetActive(value);
		}
	}

	/// <summary>The own player's view is shown too.</summary>
	protected bool ShowOwnPlayer { get { return m_ShowOwnPlayer; } }

	/// <summary>A tap on the view opens the gift shop for the player.</summary>
	protected bool EnableGiftButton { get { return m_EnableGiftButton; } }

	#endregion

	#region Creation

	/// <summary>Builds the view of the player at that rect.</summary>
	protected void Create(Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation, bool _EnableGiftButton)
	{
		base.Create(_Rect);
		Table = _Table;
		m_Player = _Player;
		m_ShowOwnPlayer = _ShowOwnPlayer;
		m_EnableGiftButton = _EnableGiftButton;
		Orientation = _Orientation;

		m_DisplayedMoney = GetDisplayMoneyTargetValue();
		m_MoneyTarget = m_DisplayedMoney;

		CreateView();
		UpdateView();
		m_AppearRoutine = StartCoroutine(Appear());
	}

	/// <summary>Makes the parts of the view; the games add theirs after calling the base.</summary>
	protected virtual void CreateView()
	{
		m_PlayerView = UINode.Create(this, "player_view", ViewRect, false);
		m_ContentNode = UINode.Create(this, "content", ViewRect, false);

		UIStyle background = m_BackgroundStyle ?? UIRender.GetStyle("game_opponent_area");
		UIImage.Create(m_PlayerView, "background", ViewRect, background);

		PlayerInfo info = m_Player != null ? m_Player.Info : null;
		m_Avatar = UIPlayerAvatar.Create(m_PlayerView, "avatar", AvatarRect, info);

		m_NameView = UIText.Create(m_PlayerView, "name", NameRect, info != null ? info.Nick : string.Empty, UIRender.GetStyle("game_opponent_name"));
		m_MoneyView = UIText.Create(m_PlayerView, "money", MoneyRect, string.Empty, UIRender.GetStyle("game_opponent_money"));

		m_WinnerFrame = UINode.Create(m_PlayerView, "winner_frame", ViewRect, false);
		m_WinnerFrame.gameObject.SetActive(false);

		m_GiftView = UINode.Create(m_ContentNode, "gift_view", GiftViewRect, false);
		m_Gift = UIPlayerGiftView.Create(m_GiftView, "gift", new Rect(0f, 0f, GIFT_SIZE, GIFT_SIZE), m_Player != null ? m_Player.Gift : null);
		m_Gift.Flip = Orientation == PlayerViewOrientation.Right;
	}

	#endregion

	#region Update

	protected override void DoUpdate()
	{
		base.DoUpdate();
		if (IsValid)
			UpdateView();
	}

	/// <summary>Refreshes the nick, the gift, the money line and the winner frame.</summary>
	protected virtual void UpdateView()
	{
		if (m_Player == null)
			return;

		if (m_NameView.IsNotNULL() && m_Player.Info != null && m_NameView.Text != m_Player.Info.Nick)
			m_NameView.Text = m_Player.Info.Nick;

		if (m_Gift.IsNotNULL() && !ReferenceEquals(m_Gift.Gift, m_Player.Gift))
			m_Gift.Gift = m_Player.Gift;

		double target = GetDisplayMoneyTargetValue();
		if (target != m_MoneyTarget)
		{
			m_MoneyFrom = m_DisplayedMoney;
			m_MoneyTarget = target;
			m_MoneyStartTime = CurrentTime;
		}
		if (m_MoneyStartTime >= 0f)
		{
			float t = Mathf.Clamp01((CurrentTime - m_MoneyStartTime) / MONEY_COUNT_TIME);
			m_DisplayedMoney = m_MoneyFrom + (m_MoneyTarget - m_MoneyFrom) * t;
			if (t >= 1f)
				m_MoneyStartTime = -1f;
		}
		UpdateMoneyView();

		if (m_Winner && m_WinnerEndTime >= 0f && CurrentTime >= m_WinnerEndTime)
			EndWinnerEffect();
	}

	private void UpdateMoneyView()
	{
		if (m_MoneyView.IsNULL())
			return;
		m_MoneyView.Text = m_DisplayedMoney.ToDisplayCurrencyString(true);
		m_MoneyView.Color = GetDisplayMoneyColor();
	}

	/// <summary>The amount the money line counts towards.</summary>
	protected virtual double GetDisplayMoneyTargetValue()
	{
		if (m_Player == null || m_Player.Leave)
			return 0.0;
		return m_DisplayMoneyMode == CurrentDisplayMoneyMode.LastWin ? m_Player.LastWin : m_Player.Money;
	}

	/// <summary>The colour of the money line.</summary>
	protected virtual Color GetDisplayMoneyColor()
	{
		return m_DisplayMoneyMode == CurrentDisplayMoneyMode.LastWin ? WinColor : DefaultColor;
	}

	/// <summary>The money line counts from that amount to the current one.</summary>
	public void SetDisplayMoneyStartPoint(double _Amount)
	{
		m_DisplayedMoney = _Amount;
		m_MoneyFrom = _Amount;
		m_MoneyTarget = _Amount;
		m_MoneyStartTime = -1f;
		UpdateMoneyView();
	}

	private float CurrentTime
	{
		get { return Table.IsNotNULL() ? Table.TimeProvider.time : Time.time; }
	}

	#endregion

	#region Winner

	/// <summary>
	/// Shows the winner frame (with a text, e.g. the hand) for a time: -1 the default time, 0 ends
	/// it at once.
	/// </summary>
	public virtual void EnableWinnerEffect(string _Text = null, float _ShowTime = -1f)
	{
		if (_ShowTime == 0f)
		{
			// No time at all: the frame goes (a fade that has ended asks for this).
			EndWinnerEffect();
			return;
		}
		Winner = true;
		m_WinnerEndTime = CurrentTime + (_ShowTime > 0f ? _ShowTime : WINNER_TIME);

		if (m_WinnerText.IsNotNULL())
			m_WinnerText.Remove();
		m_WinnerText = null;
		if (!string.IsNullOrEmpty(_Text) && m_WinnerFrame.IsNotNULL())
			m_WinnerText = UIText.Create(m_WinnerFrame, "winner_text", new Rect(0f, -24f, RectInLCS.width, 24f), _Text, UIRender.GetStyle("game_opponent_winner"));
	}

	/// <summary>Hides the winner frame at once.</summary>
	public void EndWinnerEffect()
	{
		if (m_WinnerText.IsNotNULL())
			m_WinnerText.Remove();
		m_WinnerText = null;
		Winner = false;
	}

	/// <summary>Hides the winner frame with a short fade.</summary>
	public void EndWinnerEffectWithFade()
	{
		if (!m_Winner || m_WinnerFrame.IsNULL())
			return;
		StartCoroutine(FadeNode(m_WinnerFrame, 1f, 0f, APPEAR_TIME, EndWinnerEffect));
	}

	#endregion

	#region Fading

	/// <summary>Fades the view out (false) or back in (true), then runs _Done.</summary>
	public void ForcedFadeOut(bool _FadeIn, Action _Done)
	{
		if (m_AppearRoutine != null)
			StopCoroutine(m_AppearRoutine);
		m_AppearRoutine = null;
		AppearingEffectInProgress = false;
		StartCoroutine(FadeNode(this, _FadeIn ? 0f : 1f, _FadeIn ? 1f : 0f, APPEAR_TIME, _Done));
	}

	/// <summary>Sets the fade from outside (1 shown, 0 hidden).</summary>
	public void ManualFade(float _Alpha)
	{
		m_FadePhase = Mathf.Clamp01(_Alpha);
		SetAlpha(m_FadePhase);
	}

	private IEnumerator Appear()
	{
		AppearingEffectInProgress = true;
		yield return StartCoroutine(FadeNode(this, 0f, 1f, APPEAR_TIME, null));
		AppearingEffectInProgress = false;
	}

	private IEnumerator FadeNode(UINode _Node, float _From, float _To, float _Time, Action _Done)
	{
		float start = Time.time;
		while (_Node.IsNotNULL() && Time.time - start < _Time)
		{
			_Node.SetAlpha(Mathf.Lerp(_From, _To, (Time.time - start) / _Time));
			yield return null;
		}
		if (_Node.IsNotNULL())
			_Node.SetAlpha(_To);
		if (_Done != null)
			_Done();
	}

	#endregion

	#region Scale

	/// <summary>Runs when the table scales the view; parts that keep their size undo it.</summary>
	protected virtual void OnScaleChanged()
	{
	}

	/// <summary>Gives the node back its own size under a scaled view.</summary>
	protected void UnscaleNode(UINode _Node)
	{
		if (_Node.IsNULL())
			return;
		Vector3 scale = transform.lossyScale;
		_Node.transform.localScale = new Vector3(
			Mathf.Approximately(scale.x, 0f) ? 1f : 1f / scale.x,
			Mathf.Approximately(scale.y, 0f) ? 1f : 1f / scale.y,
			1f);
	}

	/// <summary>Sets the scale of the view.</summary>
	public void SetScale(float _Scale)
	{
		transform.localScale = new Vector3(_Scale, _Scale, 1f);
		OnScaleChanged();
	}

	#endregion
}
