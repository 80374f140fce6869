/*
 * Shootout tile built on UITournamentButton. Play is unlocked when the account level reaches the
 * remote multiscreen level. When locked, the tile gets the "_bw" background, and the play button
 * is replaced by a restriction text and a shade over the whole tile. Pressing play opens the
 * shootout dialog.
 */
using System;
using UnityEngine;

public class UITournamentButtonShootout : UITournamentButton
{
	private bool ShootoutEnabled
	{
		get
		{
			return Account.instance.Info.Level >= RemoteConfig.MultiscreenLevelRestriction;
		}
	}

	public static UITournamentButtonShootout Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
	{
		UITournamentButtonShootout uITournamentButtonShootout = UITools.CreateObject<UITournamentButtonShootout>(_Group, _ID);
		uITournamentButtonShootout.Create(_Rect, _Close);
		return uITournamentButtonShootout;
	}

	protected override UIStyle GetFrameBgStyle()
	{
		return UIRender.GetStyle("tournaments_background_shootout" + ((!ShootoutEnabled) ? "_bw" : string.Empty));
	}

	/// <summary>
	/// Locked tiles create no play button, so OnPlayButtonClicked cannot be reached from them. The
	/// warning is inset 40px on each side and placed 70px above the bottom. The shade is created
	/// last, over the full parent rectangle.
	/// </summary>
	protected override void CreatePlayButton(UINode _Parent, Action _Action, UIStyle _Style)
	{
		if (ShootoutEnabled)
		{
			base.CreatePlayButton(_Parent, _Action, _Style);
			return;
		}
		float x = _Parent.RectInLCS.x + 40f;
		float rYMax = _Parent.RectInLCS.yMax - 70f;
		float width = _Parent.RectInLCS.width - 80f;
		float height = 50f;
		string text = Language.Get("MULTIVIEW_RESTRICTION_LABEL").ToUpperInvariant();
		string key = "tournaments_shotout_needlevel_text";
		UIText.Create(_Parent, "shootout_level_warning", new Rect(x, rYMax, width, height), text, UIRender.GetStyle(key));
		UIImage.Create(_Parent, "tournaments_weekly_shade", _Parent.RectInLCS, UIRender.GetStyle("background_transparent_full"));
	}

	protected override float GetCupIconSize()
	{
		return 210f;
	}

	protected override string GetCaptioLabelText()
	{
		return Language.Get("TOURNAMENTS_SHOOTOUT_TITLE");
	}

	protected override UIStyle GetCupIcon()
	{
		return AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win");
	}

	protected override string GetHelpButtonDesc()
	{
		return Language.Get("TOURNAMENTS_SHOOTOUT_DESCRIPTION");
	}

	protected override string GetHelpButtonTitle()
	{
		return Language.Get("TOURNAMENTS_SHOOTOUT_TITLE");
	}

	protected override float GetHelpNodeWidth()
	{
		return 570f;
	}

	protected override string GetShortDescLabelText()
	{
		return Language.Get("TOURNAMENTS_SHOOTOUT_DESCRIPTION_SHORT");
	}

	protected override void OnPlayButtonClicked()
	{
		UIDialogShootout.Instantiate();
	}
}
