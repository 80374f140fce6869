/*
 * Builds the weekly tournament rating dialog, with Overall and Friends tabs sharing one clipped
 * inner frame. Each tab's content is created the first time that tab is chosen and is only shown
 * or hidden afterwards. The dialog first calls TournamentManager.Read. While the tournament is
 * active, it adds a footer with a finish countdown, a hint naming the cup, and a Play button that
 * closes the dialog and opens the sit-n-go dialog. Tab label colors follow each button's state and
 * the VIP suffix check.
 */
using System;
using UnityEngine;

public class UIWeeklyTournamentRating : UINode
{
	private const float TOGGLE_WIDTH = 135f;

	private const float TOGGLE_HEIGHT = 35f;

	private UIWeeklyTournamentRatingOverall m_ContentOverall;

	private UIButton m_ToggleOverall;

	private UIWeeklyTournamentRatingFriends m_ContentFriends;

	private UIButton m_ToggleFriends;

	public static UIWeeklyTournamentRating Create(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentInfo _Tournament, Action _Close, bool _FriendsRating)
	{
		UIWeeklyTournamentRating uIWeeklyTournamentRating = UITools.CreateObject<UIWeeklyTournamentRating>(_Group, _ID);
		uIWeeklyTournamentRating.Create(_Rect, _Tournament, _Close, _FriendsRating);
		return uIWeeklyTournamentRating;
	}

	/// <summary>
	/// The active tab's text is blue by default and red when HasVipSuffix reports a VIP suffix on
	/// this node.
	/// </summary>
	private Color32 ToggleColorActive
	{
		get
		{
			Color32 result = new Color32(51, 189, 253, byte.MaxValue);
			if (ExtensionUINode.HasVipSuffix(this))
			{
				result = new Color32(217, 33, 33, byte.MaxValue);
			}
			return result;
		}
	}

	private Color32 ToggleColorInactive => new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);

	private void Create(Rect _Rect, WeeklyTournamentInfo _Tournament, Action _Close, bool _FriendsRating)
	{
		Create(_Rect);
		TournamentManager.instance.Read();
		UIUtils.CreateDialogWindow(this, "window", RectInLCS);
		// The two 135-wide toggles sit side by side, 35 units from the right edge, and the title
		// gets the space to their left minus 45. A 1000-wide dialog puts Friends at 830 and
		// Overall at 695, and gives the title 650 units starting from x = 30.
		float x = RectInLCS.xMax - 135f - 35f;
		float num = x - 135f;
		UIText.Create(this, "title", new Rect(30f, 0f, num - 45f, 60f), Utility.StringFormat(_Tournament.IsActive ? Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_TITLE") : Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_TITLE_PREV"), _Tournament.Title).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_window_title"));
		float x2 = Rect.width - 50f;
		// The inner frame is 50 units narrower than the dialog, centered, and starts below the
		// 60-unit title row. It ends 32 units above the bottom for a previous tournament and 85
		// units above it otherwise.
		float height = _Tournament.IsPrevious ? (Rect.height - 92f) : (Rect.height - 145f);
		UINode innerFrame = UINode.Create(this, "inner_frame", new Rect(Rect.center.x - x2 / 2f, 60f, x2, height));
		innerFrame.EnableAttribute(UIAttributeClipping.ID);
		UIStyle uIStyle = UIRender.GetStyle("menu_inner_frame");
		UIFrame.Create(this, "frame", uIStyle.Padding.Add(innerFrame.Rect), uIStyle);
		m_ToggleOverall = UIButton.Create(this, "toggle_overall", new Rect(num, 12f, 135f, 35f), Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_OVERALL_TAB").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_toggle_left"), delegate
		{
			SwitchRatingToggle(innerFrame, _Tournament, _Overal: true);
		});
		m_ToggleFriends = UIButton.Create(this, "toggle_friends", new Rect(x, 12f, 135f, 35f), Language.Get("TOURNAMENTS_WEEKLY_RATING_WINDOW_FRIENDS_TAB").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_toggle_right"), delegate
		{
			SwitchRatingToggle(innerFrame, _Tournament, _Overal: false);
		});
		SwitchRatingToggle(innerFrame, _Tournament, !_FriendsRating);
		if (_Tournament.IsActive)
		{
			// The countdown falls back to a zero TimeSpan when TournamentManager no longer has a
			// current weekly tournament.
			UITimer.Create(this, "timer", new Rect(30f, innerFrame.Rect.yMax + 13f, 160f, 45f), new UISize(24f, 44f), () => (TournamentManager.instance.CurrentWeeklyTournament != null) ? TournamentManager.instance.CurrentWeeklyTournament.TimeToFinish : default(TimeSpan), false);
			UIText.Create(this, "timer_description", new Rect(30f, innerFrame.Rect.yMax + 58f, 160f, 20f), Language.Get("TOURNAMENTS_WEEKLY_TIME_REMAINS").ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_time_hint"));
			CupInfo cupInfo = CupManager.instance.GetCupInfo(_Tournament.CupID);
			string arg = (cupInfo != null) ? cupInfo.Title : "Default Cup Name";
			// The hint fills the gap between the 160-wide timer column and the Play button. A
			// missing cup info uses a fixed fallback name.
			UIText.Create(this, "hint", new Rect(195f, innerFrame.Rect.yMax + 13f, Rect.width - 495f, 60f), Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_RATING_HINT"), arg).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_hint"));
			UIButton.Create(this, "button_play", new Rect(innerFrame.Rect.xMax - 250f, innerFrame.Rect.yMax + 18f, 240f, 50f), true, false, false, Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant(), null, UIRender.GetStyle("tournaments_window_button_play"), delegate
			{
				_Close?.Invoke();
				StatisticManager.LogTournamentBuyinOpen("weekly_tournament_rating");
				UIDialogSitnGo.Instantiate();
			}, UIButtonHoverModificator.AppearingEffect);
		}
		UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, UIRender.GetStyle("dialog_button_close"), _Close, _Append: false);
	}

	private void SwitchRatingToggle(UINode _Root, WeeklyTournamentInfo _Tournament, bool _Overal)
	{
		// The selected tab's button is set to Active and ignores events, so clicking it again does
		// nothing. The other button returns to Normal and stays clickable.
		m_ToggleOverall.State = ((!_Overal) ? UIStyleStateType.Normal : UIStyleStateType.Active);
		m_ToggleOverall.IgnoreEvents = _Overal;
		if (_Overal && ExtensionUINode.IsNULL(m_ContentOverall))
		{
			m_ContentOverall = UIWeeklyTournamentRatingOverall.Create(_Root, "overall_top", _Root.RectInLCS, _Tournament);
		}
		if (ExtensionUINode.IsNotNULL(m_ContentOverall))
		{
			m_ContentOverall.gameObject.SetActive(_Overal);
		}
		m_ToggleFriends.State = ((!_Overal) ? UIStyleStateType.Active : UIStyleStateType.Normal);
		m_ToggleFriends.IgnoreEvents = !_Overal;
		if (!_Overal && ExtensionUINode.IsNULL(m_ContentFriends))
		{
			m_ContentFriends = UIWeeklyTournamentRatingFriends.Create(_Root, "friends_top", _Root.RectInLCS, _Tournament);
		}
		UpdateTextColors();
		if (ExtensionUINode.IsNotNULL(m_ContentFriends))
		{
			m_ContentFriends.gameObject.SetActive(!_Overal);
		}
	}

	private void UpdateTextColors()
	{
		if (ExtensionUINode.IsNotNULL(m_ToggleOverall))
		{
			m_ToggleOverall.TextColor = ((m_ToggleOverall.State == UIStyleStateType.Active) ? ToggleColorActive : ToggleColorInactive);
		}
		if (ExtensionUINode.IsNotNULL(m_ToggleFriends))
		{
			m_ToggleFriends.TextColor = ((m_ToggleFriends.State == UIStyleStateType.Active) ? ToggleColorActive : ToggleColorInactive);
		}
	}

	/// <summary>
	/// Tab colors are recomputed when a UIAttributeForceSuffix is attached, because the active
	/// color depends on the VIP suffix check.
	/// </summary>
	public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		base.AttachAttribute(_TypeID, _Attribute);
		if (_Attribute is UIAttributeForceSuffix)
		{
			UpdateTextColors();
		}
	}
}
