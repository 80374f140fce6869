/*
 * Draws the weekly tournament card in one of two modes. With a running tournament it shows a
 * countdown to its finish, the normal play button and the colored background. With only an
 * upcoming one it shows either a day count or a green countdown to the start, plus a faded play
 * button and the "_bw" background. Every hook checks the current tournament first and falls back
 * to the next one. The private Create stores both tournaments and the banner flag before handing
 * off to the inherited Create, so any override that call reaches already sees them.
 */
using System;
using UnityEngine;

public class UITournamentButtonWeekly : UITournamentButton
{
	private WeeklyTournamentInfo m_CurrentTournament;

	private WeeklyTournamentInfo m_NextTournament;

	private bool m_ItIsBanner;

	public static UITournamentButtonWeekly Create(UINode _Group, string _ID, Rect _Rect, Action _Close, WeeklyTournamentInfo _CurrentTournament, WeeklyTournamentInfo _NextTournament, bool _ItIsBanner = false)
	{
		UITournamentButtonWeekly uITournamentButtonWeekly = UITools.CreateObject<UITournamentButtonWeekly>(_Group, _ID);
		uITournamentButtonWeekly.Create(_Rect, _CurrentTournament, _NextTournament, _ItIsBanner, _Close);
		return uITournamentButtonWeekly;
	}

	private void Create(Rect _Rect, WeeklyTournamentInfo _CurrentTournament, WeeklyTournamentInfo _NextTournament, bool _ItIsBanner, Action _Close)
	{
		m_CurrentTournament = _CurrentTournament;
		m_NextTournament = _NextTournament;
		m_ItIsBanner = _ItIsBanner;
		Create(_Rect, _Close);
	}

	protected override void CreatePlayButton(UINode _Parent, Action _Action, UIStyle _Style)
	{
		Rect rectInLCS = _Parent.RectInLCS;
		// The text and timer column is centered in the parent and is 95 units narrower than it.
		// For example, a 270-wide parent gives a 175-wide column starting 47.5 units from its left
		// edge.
		float width = rectInLCS.width - 95f;
		if (m_CurrentTournament != null)
		{
			UIText.Create(_Parent, "label_timer_descr", new Rect(rectInLCS.center.x - width / 2f, rectInLCS.yMax - 152f, width, 20f), Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS").ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_time_remains"));
			// The timer reads TimeToFinish through a delegate, so it shows the value at each read
			// rather than a fixed snapshot.
			UITimer.Create(_Parent, "timer", new Rect(rectInLCS.center.x - width / 2f, rectInLCS.yMax - 138f, width, 67f), new UISize(25f, 49f), () => m_CurrentTournament.TimeToFinish);
		}
		else if (m_NextTournament != null)
		{
			TimeSpan timeToStart = m_NextTournament.TimeToStart;
			// A start more than two days away shows static text with the whole day count instead
			// of a timer. 2 days 5 hours (TotalDays about 2.2) prints Days = 2, while 1 day 23
			// hours (about 1.96) gets the live green countdown.
			if (timeToStart.TotalDays > 2.0)
			{
				UIText.Create(_Parent, "label_timer_descr", new Rect(rectInLCS.center.x - width / 2f, rectInLCS.yMax - 140f, width, 50f), Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_TIME_START_LONG"), timeToStart.Days).ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_time_start_long"));
			}
			else
			{
				UIText.Create(_Parent, "label_timer_descr", new Rect(rectInLCS.center.x - width / 2f, rectInLCS.yMax - 152f, width, 20f), Language.Get("TOURNAMENTS_WEEKLY_TIME_START_SHORT").ToUpperInvariant(), UIRender.GetStyle("tournaments_weekly_time_remains"));
				UITimer.Create(_Parent, "timer", new Rect(rectInLCS.center.x - width / 2f, rectInLCS.yMax - 138f, width, 67f), new UISize(25f, 49f), () => m_NextTournament.TimeToStart, true, UIRender.GetStyle("timer_dots_green"), UIRender.GetStyle("timer_digits_green"));
			}
		}
		if (m_ItIsBanner)
		{
			// In banner mode, an unstyled, textless button covering the whole card makes a click
			// anywhere on it run _Action.
			UIButton.Create(_Parent, "global_button", RectInLCS, string.Empty, UIStyle.none, _Action);
		}
		if (m_CurrentTournament != null)
		{
			base.CreatePlayButton(_Parent, _Action, _Style);
		}
		else if (m_NextTournament != null)
		{
			// An upcoming tournament gets the faded play button, which runs _Action only in banner
			// mode and has no action otherwise.
			base.CreatePlayButton(_Parent, m_ItIsBanner ? _Action : null, UIRender.GetStyle("tournaments_window_button_play_faded"));
		}
	}

	protected override float GetCupIconSize()
	{
		// A 400-high card leaves a 145-unit cup icon.
		return RectInLCS.height - 255f;
	}

	protected override UIStyle GetFrameBgStyle()
	{
		return UIRender.GetStyle("tournaments_background_weekly" + ((m_CurrentTournament != null) ? string.Empty : "_bw"));
	}

	protected override string GetCaptioLabelText()
	{
		if (m_CurrentTournament != null)
		{
			return m_CurrentTournament.Title;
		}
		if (m_NextTournament != null)
		{
			return m_NextTournament.Title;
		}
		return string.Empty;
	}

	protected override UIStyle GetCupIcon()
	{
		if (m_CurrentTournament != null)
		{
			return m_CurrentTournament.GetCupIcon();
		}
		if (m_NextTournament != null)
		{
			return m_NextTournament.GetCupIcon();
		}
		return UIStyle.none;
	}

	protected override string GetHelpButtonDesc()
	{
		return Language.Get("TOURNAMENTS_WEEKLY_DESCRIPTION");
	}

	protected override string GetHelpButtonTitle()
	{
		return Language.Get("TOURNAMENTS_WEEKLY_TITLE");
	}

	protected override float GetHelpNodeWidth()
	{
		return 700f;
	}

	protected override string GetShortDescLabelText()
	{
		return Language.Get("TOURNAMENTS_WEEKLY_TITLE");
	}

	protected override void OnPlayButtonClicked()
	{
		if (m_ItIsBanner)
		{
			// A banner click logs the list opening and opens the tournaments menu. A plain card
			// click opens the rating dialog for the current tournament on its overall tab.
			StatisticManager.LogTournamentListOpen("tournament_button_weekly");
			MenuTournaments.InstantiateMenuOrDialog();
		}
		else
		{
			UIDialogWeeklyTournamentRating.Instantiate(m_CurrentTournament, _FriendsRating: false);
		}
	}
}
