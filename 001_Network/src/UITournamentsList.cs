/*
 * Lays out the tournament cards in a row and sizes itself to fit them. The weekly card comes
 * first, but only when a current or next weekly tournament exists; the sit-n-go and shootout cards
 * follow. On each Update it checks both weekly tournaments. When the current one ends or the next
 * one starts, it rebuilds the row from TournamentManager or, if no next tournament is known, calls
 * the reopen callback.
 */
using System;
using UnityEngine;

public class UITournamentsList : UINode
{
	private UINode m_Parent;

	private Action m_Close;

	private Action m_Reopen;

	private WeeklyTournamentInfo m_CurrentTournament;

	private WeeklyTournamentInfo m_NextTournament;

	public static UITournamentsList Create(UINode _Group, string _ID, Rect _Rect, Action _Close, Action _Reopen)
	{
		UITournamentsList uITournamentsList = UITools.CreateObject<UITournamentsList>(_Group, _ID);
		uITournamentsList.Create(_Group, _Rect, _Close, _Reopen);
		return uITournamentsList;
	}

	private UIStyle FrameStyle => UIRender.GetStyle($"button_frame_shadow{(AppConfig.IS_HD ? "_hd" : string.Empty)}");

	private void Create(UINode _Parent, Rect _Rect, Action _Close, Action _Reopen)
	{
		m_Close = _Close;
		m_Reopen = _Reopen;
		m_Parent = _Parent;
		Create(_Rect);
		// Cards are 270 wide and placed at a 291 step, leaving a 21-unit gap. The last step of 284
		// leaves a 14-unit right margin matching the left one. Three cards give a width of 880 and
		// two give 589, and the height is 428 = 14 + 400 + 14.
		float num = 14f;
		m_CurrentTournament = TournamentManager.instance.CurrentWeeklyTournament;
		m_NextTournament = TournamentManager.instance.NextWeeklyTournament;
		if (m_CurrentTournament != null || m_NextTournament != null)
		{
			CreateWeeklyTournamentButton(new Rect(num, 14f, 270f, 400f));
			num += 291f;
			CreateSngButton(new Rect(num, 14f, 270f, 400f));
			num += 291f;
			CreateShootoutButton(new Rect(num, 14f, 270f, 400f));
			num += 284f;
		}
		else
		{
			CreateSngButton(new Rect(num, 14f, 270f, 400f));
			num += 291f;
			CreateShootoutButton(new Rect(num, 14f, 270f, 400f));
			num += 284f;
		}
		RectInLCS = new Rect(0f, 0f, num, 428f);
	}

	private void Update()
	{
		CheckIfCurrentTournamentFinished();
		CheckIfNextTournamentStarted();
	}

	private void CreateWeeklyTournamentButton(Rect _Rect)
	{
		UITournamentButtonWeekly.Create(this, "sitngo", _Rect, m_Close, m_CurrentTournament, m_NextTournament);
	}

	private void CreateSngButton(Rect _Rect)
	{
		UITournamentButtonSitNGo.Create(this, "sitngo", _Rect, m_Close);
	}

	private void CreateShootoutButton(Rect _Rect)
	{
		UITournamentButtonShootout.Create(this, "shootout", _Rect, m_Close);
	}

	private void RecreateButtons()
	{
		// Nothing is rebuilt when ExtensionUINode.IsNULL reports this node as null.
		if (!ExtensionUINode.IsNULL(this))
		{
			RemoveAllNodes();
			// Rebuilding reuses the stored parent, rect and callbacks, and re-reads both
			// tournaments from TournamentManager.
			Create(m_Parent, base.Rect, m_Close, m_Reopen);
		}
	}

	private void CheckIfCurrentTournamentFinished()
	{
		if (m_CurrentTournament != null && !m_CurrentTournament.IsActive)
		{
			m_CurrentTournament = null;
			// If no next tournament is known, the whole list is reopened through m_Reopen when
			// that callback was given; otherwise the row is rebuilt in place.
			if (m_NextTournament == null && m_Reopen != null)
			{
				m_Reopen();
			}
			else
			{
				RecreateButtons();
			}
		}
	}

	private void CheckIfNextTournamentStarted()
	{
		if (m_NextTournament != null && m_NextTournament.IsActive)
		{
			m_NextTournament = null;
			RecreateButtons();
		}
	}
}
