using System;
using UnityEngine;

/// <summary>
/// The upright view of a seated player (poker seats, roulette and blackjack opponents): avatar on
/// top, nick and money below it, a confirm mark for games where players confirm their bets, a
/// ring that shows the time left to act, and the game's own parts in the content node.
/// </summary>
public abstract class GUIPlayerViewPortrait : GUIPlayerView
{
	#region Constants

	public const float DEFAULT_WIDTH = 120f;
	public const float DEFAULT_HEIGHT = 160f;

	#endregion

	#region Fields

	private UINode m_ConfirmView;
	private UIImage m_TimeoutBar;
	private float m_TimeoutStart = -1f;
	private float m_TimeoutLength;

	#endregion

	#region Properties

	/// <summary>The game shows a confirm mark on the view.</summary>
	protected abstract bool HasConfirmView { get; }

	/// <summary>The player has confirmed the bets.</summary>
	public bool Confirmed { get; private set; }

	/// <summary>The part of the time to act that is left (1 at start, 0 at the end; 0 with no timer).</summary>
	public float TimeoutProgress
	{
		get
		{
			if (m_TimeoutStart < 0f || m_TimeoutLength <= 0f)
				return 0f;
			return Mathf.Clamp01(1f - (Now - m_TimeoutStart) / m_TimeoutLength);
		}
	}

	/// <summary>A timer runs on the view.</summary>
	public bool TimeoutRunning { get { return m_TimeoutStart >= 0f; } }

	protected override Rect AvatarRect
	{
		get
		{
			float size = Mathf.Min(ViewRect.width, ViewRect.height * 0.62f);
			return new Rect((ViewRect.width - size) / 2f, 0f, size, size);
		}
	}

	protected override Rect MoneyRect
	{
		get
		{
			Rect name = NameRect;
			return new Rect(0f, name.yMax, ViewRect.width, ViewRect.height - name.yMax);
		}
	}

	private float Now { get { return Table.IsNotNULL() ? Table.TimeProvider.time : Time.time; } }

	#endregion

	#region Creation

	protected override void CreateView()
	{
		m_BackgroundStyle = m_BackgroundStyle ?? UIRender.GetStyle(AppConfig.IS_HD ? "game_opponent_area_portrait_hd" : "game_opponent_area_portrait");
		base.CreateView();

		if (HasConfirmView)
		{
			Rect avatar = AvatarRect;
			m_ConfirmView = UINode.Create(m_PlayerView, "confirm", new Rect(avatar.xMax - 24f, avatar.yMin, 24f, 24f), false);
			UIImage.Create(m_ConfirmView, "icon", new Rect(0f, 0f, 24f, 24f), UIRender.GetStyle("player_confirm_ready_icon"));
			m_ConfirmView.gameObject.SetActive(false);
		}

		m_TimeoutBar = UIImage.Create(m_PlayerView, "timeout", new Rect(AvatarRect.x, AvatarRect.yMax - 4f, 0f, 4f), UIRender.GetStyle("player_timeout_bar"));
		m_TimeoutBar.gameObject.SetActive(false);
	}

	#endregion

	#region Methods

	/// <summary>Shows or hides the confirm mark.</summary>
	public void SetConfirm(bool _Confirmed)
	{
		Confirmed = _Confirmed;
		if (m_ConfirmView.IsNotNULL())
			m_ConfirmView.gameObject.SetActive(_Confirmed);
	}

	/// <summary>
	/// Starts the timer for the player to act: _Time seconds in all, of which _Left are left (-1:
	/// all of them).
	/// </summary>
	public void StartTimeout(float _Time, float _Left = -1f)
	{
		m_TimeoutLength = _Time;
		m_TimeoutStart = Now - (_Left >= 0f && _Left < _Time ? _Time - _Left : 0f);
		if (m_TimeoutBar.IsNotNULL())
			m_TimeoutBar.gameObject.SetActive(_Time > 0f);
	}

	/// <summary>Stops the timer.</summary>
	public void StopTimeout()
	{
		m_TimeoutStart = -1f;
		if (m_TimeoutBar.IsNotNULL())
			m_TimeoutBar.gameObject.SetActive(false);
	}

	protected override void UpdateView()
	{
		base.UpdateView();

		if (TimeoutRunning && m_TimeoutBar.IsNotNULL())
		{
			float progress = TimeoutProgress;
			Rect avatar = AvatarRect;
			m_TimeoutBar.Rect = new Rect(avatar.x, avatar.yMax - 4f, avatar.width * progress, 4f);
			if (progress <= 0f)
				StopTimeout();
		}
	}

	/// <summary>Hides the game's parts of the view (the player stays shown).</summary>
	public virtual void HideContent()
	{
		if (m_ContentNode.IsNotNULL())
			m_ContentNode.gameObject.SetActive(false);
	}

	/// <summary>Shows the game's parts of the view again.</summary>
	public virtual void ShowContent()
	{
		if (m_ContentNode.IsNotNULL())
			m_ContentNode.gameObject.SetActive(true);
	}

	#endregion
}
