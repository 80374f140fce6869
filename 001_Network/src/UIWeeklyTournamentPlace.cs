/*
 * Draws one leaderboard row whose columns come from _BlocksWidth in order: place number, avatar
 * with nick over location, weekly points, and rank. Each extra width adds the next column, and a
 * shorter array leaves out the later ones. The player's own row uses the "_me" styles for place
 * and points, and _FirstPlaceLayout switches nick and location to the "_1st" styles.
 */
using UnityEngine;

public class UIWeeklyTournamentPlace : UINode
{
	public static UIWeeklyTournamentPlace Create(UINode _Group, string _ID, Rect _Rect, WeeklyTournamentPlace _Place, WeeklyTournamentRank _Rank, float[] _BlocksWidth, bool _FirstPlaceLayout = false)
	{
		UIWeeklyTournamentPlace uIWeeklyTournamentPlace = UITools.CreateObject<UIWeeklyTournamentPlace>(_Group, _ID);
		uIWeeklyTournamentPlace.Create(_Rect, _Place, _Rank, _BlocksWidth, _FirstPlaceLayout);
		return uIWeeklyTournamentPlace;
	}

	private void Create(Rect _Rect, WeeklyTournamentPlace _Place, WeeklyTournamentRank _Rank, float[] _BlocksWidth, bool _FirstPlaceLayout)
	{
		Create(_Rect);
		// A null place, null widths or an empty widths array leaves an empty row.
		if (_Place == null || _BlocksWidth == null || _BlocksWidth.Length <= 0)
		{
			return;
		}
		// A place number of zero or below leaves the place column blank.
		if (_Place.PlaceNumber > 0 && _BlocksWidth.Length > 0)
		{
			UIStyle style = _Place.Player.IsAccount ? UIRender.GetStyle("tournaments_rating_background_me") : UIRender.GetStyle("tournaments_rating_background_player");
			UIText.Create(this, "place", new Rect(0f, 0f, _BlocksWidth[0], RectInLCS.height), Utility.ToDisplayCurrencyString(_Place.PlaceNumber, _IsInt: false, _DisplayCent: false, _RemoveFloatZeros: true), style);
		}
		if (_BlocksWidth.Length > 1)
		{
			// The square avatar is as wide as the row is high and starts the second column, while
			// nick and location fill the rest of that column in one half-height line each. With
			// widths 60, 300, 120, 100 and height 50, the avatar spans 60–110, the texts start at
			// 110 and are 250 wide, the points cover 360–480 and the rank covers 480–580.
			UINode avatarNode = UIPlayerAvatar.Create(this, "avatar", new Rect(_BlocksWidth[0], 0f, RectInLCS.height, RectInLCS.height), _Place.Player);
			UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");
			UIResizableNode.Create(avatarNode, "ResizableNode", avatarNode.RectInLCS, delegate(UINode _Node)
			{
				UIFrame.Create(_Node, "icon_boder", frameStyle.AddPaddingToRect(avatarNode.RectInLCS), frameStyle);
			});
			UIStyle style2 = _FirstPlaceLayout ? UIRender.GetStyle("tournaments_rating_player_nick_1st") : UIRender.GetStyle("tournaments_rating_player_nick");
			UIText.Create(this, "nick", new Rect(avatarNode.Rect.xMax, 0f, _BlocksWidth[1] - avatarNode.Rect.width, RectInLCS.height / 2f), _Place.Player.Nick, style2);
			UIStyle style3 = _FirstPlaceLayout ? UIRender.GetStyle("tournaments_rating_player_location_1st") : UIRender.GetStyle("tournaments_rating_player_location");
			UIText.Create(this, "location", new Rect(avatarNode.Rect.xMax, RectInLCS.height / 2f, _BlocksWidth[1] - avatarNode.Rect.width, RectInLCS.height / 2f), _Place.Player.Location, style3);
		}
		if (_BlocksWidth.Length > 2)
		{
			UIStyle style4 = _Place.Player.IsAccount ? UIRender.GetStyle("tournaments_rating_points_label_me") : UIRender.GetStyle("tournaments_rating_points_label");
			UILabel.Create(this, "points", new Rect(_BlocksWidth[0] + _BlocksWidth[1], 0f, _BlocksWidth[2], RectInLCS.height), Utility.ToDisplayCurrencyString(_Place.Player.WeeklyTnPoints, _IsInt: false, _DisplayCent: false, _RemoveFloatZeros: true), style4);
		}
		// The rank column needs both a rank object and a fourth width.
		if (_Rank != null && _BlocksWidth.Length > 3)
		{
			UIText.Create(this, "rank", new Rect(_BlocksWidth[0] + _BlocksWidth[1] + _BlocksWidth[2], 0f, _BlocksWidth[3], RectInLCS.height), Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_RANK_NUMBER_TEXT"), Utility.ToRoman(_Rank.Number)).ToUpperInvariant(), UIRender.GetStyle("tournaments_rating_player_rank"));
		}
	}
}
