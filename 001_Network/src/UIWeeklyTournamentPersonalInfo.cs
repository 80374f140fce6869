/*
 * Draws the player's own weekly tournament strip. It has a half-transparent background and the
 * account avatar in a white frame. On the left, the nick sits above the weekly points; on the
 * right, the rank (as a Roman numeral) sits above the place. Each text pair is split into two
 * half-height rows.
 */
using UnityEngine;

public class UIWeeklyTournamentPersonalInfo : UINode
{
	public static UIWeeklyTournamentPersonalInfo Create(UINode _Group, string _ID, Rect _Rect, ulong _WeeklyPoints, int _WeeklyRank, int _WeeklyPlace)
	{
		UIWeeklyTournamentPersonalInfo personalInfo = UITools.CreateObject<UIWeeklyTournamentPersonalInfo>(_Group, _ID);
		personalInfo.Create(_Rect, _WeeklyPoints, _WeeklyRank, _WeeklyPlace);
		return personalInfo;
	}

	private void Create(Rect _Rect, ulong _WeeklyPoints, int _WeeklyRank, int _WeeklyPlace)
	{
		Create(_Rect);
		float rowHeight = RectInLCS.height / 2f;
		UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("blank_image")).SetAlpha(0.5f);
		// Centers the 55-unit avatar vertically and uses the same value as its left margin. A
		// 75-high strip gives a margin of 10 and starts the texts at x = 75.
		float avatarMargin = (RectInLCS.height - 55f) / 2f;
		UINode avatarNode = UIPlayerAvatar.Create(this, "avatar", new Rect(avatarMargin, avatarMargin, 55f, 55f), Account.instance.Info);
		UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");
		// The frame is built in the resizable node's callback and padded out from that node's rect
		// by the frame style.
		UIResizableNode.Create(this, "ResizableNode", avatarNode.Rect, delegate(UINode _Node)
		{
			UIFrame.Create(_Node, "icon_boder", frameStyle.AddPaddingToRect(_Node.RectInLCS), frameStyle);
		});
		float textX = avatarMargin * 2f + 55f;
		UIText.Create(this, "nick", new Rect(textX, 0f, 120f, rowHeight), Account.instance.Info.Nick, UIRender.GetStyle("notification_weeklytn_left_block_text"));
		UILabel.Create(this, "points", new Rect(textX, rowHeight - 2f, 120f, rowHeight), _WeeklyPoints.ToString(), UIRender.GetStyle("notification_weeklytn_left_block_points"));
		// The right column is 180 wide and ends 10 units before the right edge. The second row of
		// each column starts 2 units above the midline.
		float rightBlockX = RectInLCS.xMax - 180f - 10f;
		UIText.Create(this, "rank", new Rect(rightBlockX, 0f, 180f, rowHeight), Utility.StringFormat(Language.Get("TOURNAMENTS_WEEKLY_RANK_NUMBER_TEXT"), Utility.ToRoman(_WeeklyRank)).ToUpperInvariant(), UIRender.GetStyle("notification_weeklytn_right_block_text"));
		UIText.Create(this, "place", new Rect(rightBlockX, rowHeight - 2f, 180f, rowHeight), Utility.StringFormat(Language.Get("TOURNAMENTS_PLACE"), _WeeklyPlace).ToUpperInvariant(), UIRender.GetStyle("notification_weeklytn_right_block_text"));
	}
}
