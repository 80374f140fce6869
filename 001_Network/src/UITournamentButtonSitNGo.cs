/*
 * Sit'n'Go tile built on UITournamentButton, with fixed texts, styles and a 210 cup icon. Pressing
 * play logs the source "tournament_button_sitngo" and opens the Sit'n'Go dialog.
 */
using System;
using UnityEngine;

public class UITournamentButtonSitNGo : UITournamentButton
{
	public static UITournamentButtonSitNGo Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
	{
		UITournamentButtonSitNGo uITournamentButtonSitNGo = UITools.CreateObject<UITournamentButtonSitNGo>(_Group, _ID);
		uITournamentButtonSitNGo.Create(_Rect, _Close);
		return uITournamentButtonSitNGo;
	}

	protected override float GetCupIconSize()
	{
		return 210f;
	}

	protected override UIStyle GetFrameBgStyle()
	{
		return UIRender.GetStyle("tournaments_background_sitngo");
	}

	protected override string GetCaptioLabelText()
	{
		return Language.Get("TOURNAMENTS_SITNGO_TITLE");
	}

	protected override UIStyle GetCupIcon()
	{
		return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win");
	}

	protected override string GetHelpButtonDesc()
	{
		return Language.Get("TOURNAMENTS_SITNGO_DESCRIPTION");
	}

	protected override string GetHelpButtonTitle()
	{
		return Language.Get("TOURNAMENTS_SITNGO_TITLE");
	}

	protected override float GetHelpNodeWidth()
	{
		return 570f;
	}

	protected override string GetShortDescLabelText()
	{
		return Language.Get("TOURNAMENTS_SITNGO_DESCRIPTION_SHORT");
	}

	protected override void OnPlayButtonClicked()
	{
		StatisticManager.LogTournamentBuyinOpen("tournament_button_sitngo");
		UIDialogSitnGo.Instantiate();
	}
}
