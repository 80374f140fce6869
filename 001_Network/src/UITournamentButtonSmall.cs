/*
 * Main-menu tournament button that is either a plain icon button or a weekly-tournament banner,
 * and opens the tournaments menu either way. CreateButton removes any previous button and stores
 * the current and next weekly tournaments. It then picks the form and, for the banner, fills it
 * through the two-argument overload. Update rebuilds whenever a stored snapshot goes stale.
 */
using System;
using UnityEngine;

public class UITournamentButtonSmall : UINode
{
	private UINode m_Button;

	/// <summary>
	/// Snapshots from the last build; Update compares their IsActive state to detect a change.
	/// </summary>
	private WeeklyTournamentInfo m_Current;

	private WeeklyTournamentInfo m_Next;

	public static UITournamentButtonSmall Create(UINode _Group, string _ID, Rect _Rect)
	{
		UITournamentButtonSmall tournamentButton = UITools.CreateObject<UITournamentButtonSmall>(_Group, _ID);
		tournamentButton.Create(_Rect);
		return tournamentButton;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		CreateButton();
	}

	/// <summary>
	/// Rebuilds when the stored current tournament has ended or the stored next one has started.
	/// For example, once m_Next becomes active, the next frame rebuilds and the banner switches to
	/// it as current.
	/// </summary>
	private void Update()
	{
		if ((m_Current != null && !m_Current.IsActive) || (m_Next != null && m_Next.IsActive))
		{
			CreateButton();
		}
	}

	private void CreateButton()
	{
		if (m_Button.IsNotNULL())
		{
			m_Button.Remove();
		}
		m_Current = TournamentManager.instance.CurrentWeeklyTournament;
		m_Next = TournamentManager.instance.NextWeeklyTournament;
		// A running tournament takes precedence over an upcoming one for the banner.
		WeeklyTournamentInfo curr = m_Current ?? m_Next;
		int showPlainButton;
		if (curr != null && RemoteConfig.ShowTournamentBanner)
		{
			if (curr == m_Next)
			{
				TimeSpan timeToStart = m_Next.TimeToStart;
				// showPlainButton 1 selects the plain button. An upcoming tournament gets the
				// banner only inside its StartShowBannerTimeMs window; without a tournament, or
				// with the remote flag off, the button stays plain.
				showPlainButton = ((timeToStart.TotalMilliseconds > curr.StartShowBannerTimeMs) ? 1 : 0);
			}
			else
			{
				showPlainButton = 0;
			}
		}
		else
		{
			showPlainButton = 1;
		}
		if (showPlainButton != 0)
		{
			m_Button = UIButton.Create(this, "button_tournament", RectInLCS, true, true, true, Language.Get("MAIN_TOURNAMENTS"), delegate(UINode _GroupNode)
			{
				UIImage.Create(_GroupNode, "button_tournament_icon", _GroupNode.RectInLCS, UIRender.GetStyle("button_tournaments_icon_hd"));
			}, UIRender.GetStyle("tournament_button_hd"), delegate
			{
				StatisticManager.LogTournamentListOpen("tournament_button_small");
				MenuTournaments.InstantiateMenuOrDialog();
			}, UIButtonHoverModificator.AppearingEffect);
		}
		else
		{
			m_Button = UIButton.Create(this, "button_tournament", RectInLCS, true, true, false, string.Empty, delegate(UINode _ParentNode)
			{
				CreateButton(_ParentNode, curr);
			}, UIStyle.none, delegate
			{
				StatisticManager.LogTournamentListOpen("tournament_button_small");
				MenuTournaments.InstantiateMenuOrDialog();
			}, KeyCode.None, UIButtonHoverModificator.AppearingEffect, null, null);
		}
	}

	/// <summary>
	/// Clipping is turned on because the cup icon spans 0.64 to 1.14 of the width and would
	/// overflow the node. An upcoming tournament gets the black-and-white background. More than two
	/// days before start, the whole day count is shown. Otherwise a caption and a live timer
	/// appear: the timer counts down to the start for an upcoming tournament, and to the finish in
	/// green for a current one.
	/// </summary>
	private void CreateButton(UINode _Root, WeeklyTournamentInfo _Current)
	{
		_Root.EnableAttribute(UIAttributeClipping.ID, true);
		UIStyle style = ((_Current != m_Current) ? UIRender.GetStyle("tournaments_background_weekly_bw_hd") : UIRender.GetStyle("tournaments_background_weekly_hd"));
		UIImage.Create(_Root, "bg", _Root.RectInLCS, style);
		UIStyle cupIcon = _Current.GetCupIcon();
		cupIcon.StateNormal.ScaleMode = UIScaleMode.ScaleToFill;
		UIWebImage.Create(_Root, "icon", new Rect(0.64f * _Root.RectInLCS.width, 0f, 0.5f * _Root.RectInLCS.width, _Root.RectInLCS.height), cupIcon);
		UINode infoBlock = UINode.Create(_Root, "info_block", new Rect(1f, 0f, _Root.RectInLCS.width * 0.7f, _Root.RectInLCS.height));
		Rect titleRect = new Rect(0f, 4f, infoBlock.RectInLCS.width, 32f);
		UIText.Create(infoBlock, "titile", titleRect, _Current.Title.ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_title_hd"));
		UIText.Create(infoBlock, "desc", new Rect(0f, titleRect.yMax, infoBlock.RectInLCS.width, 16f), Language.Get("TOURNAMENTS_WEEKLY_TITLE").ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_short_descr_hd"));
		if (_Current == m_Next && m_Next.TimeToStart.TotalDays > 2.0)
		{
			string timerInfoText = Language.Format("TOURNAMENTS_WEEKLY_TIME_START_LONG", _Current.TimeToStart.Days);
			Rect timerInfoRect = new Rect(0f, 62f, infoBlock.RectInLCS.width, 50f);
			timerInfoText = timerInfoText.ToUpperInvariant();
			UIText.Create(infoBlock, "timer_info", timerInfoRect, timerInfoText, UIRender.GetStyle("tournaments_weekly_time_start_long_hd"));
		}
		else
		{
			string timerInfoText = (_Current != m_Current) ? Language.Get("TOURNAMENTS_WEEKLY_TIME_START_SHORT") : Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS");
			Rect timerInfoRect = new Rect(0f, 62f, infoBlock.RectInLCS.width, 12f);
			UIText.Create(infoBlock, "timer_info", timerInfoRect, timerInfoText.ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_time_remains_hd"));
			// The lambda is evaluated by the timer, so it reads TimeToStart or TimeToFinish afresh
			// rather than a fixed value.
			UITimer.Create(infoBlock, "timer", new Rect(0f, 76f, infoBlock.RectInLCS.width, 38f), new UISize(20f, 38f), () => (_Current != m_Current) ? _Current.TimeToStart : _Current.TimeToFinish, true, (_Current != m_Current) ? null : UIRender.GetStyle("timer_dots_green"), (_Current != m_Current) ? null : UIRender.GetStyle("timer_digits_green"));
		}
	}
}
