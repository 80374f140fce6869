using UnityEngine;

/// <summary>
/// The HD lobby of the blackjack-only app: the HD lobby with the play-now button (blackjack icon),
/// the online counter and the mini buttons in the right column. Blackjack has no pro category.
/// </summary>
public class MenuMainHDBlackjack : MenuMainHD
{
	protected override System.Nullable<Rect> LobbyButtonRect
	{
		get { return null; }
	}

	protected override void CreateRightColumnButtons()
	{
		m_PlayNowButton = UIButton.Create(
			m_UnderAdNode, "button_playnow",
			new Rect(UICamera.width - (RightColumnWidth + ColumnMargin), MenuOffset, RightColumnWidth, PlayNowButtonHeight),
			true, true, true,
			Language.Get("MAIN_PLAY_NOW"),
			delegate(UINode _GroupNode)
			{
				UIImage.Create(_GroupNode, "button_playnow_icon", _GroupNode.RectInLCS, UIRender.GetStyle("blackjack_button_play_now_icon_hd"), false);
			},
			UIRender.GetStyle("play_now_button_hd"),
			PlayNow,
			UIButtonHoverModificator.AppearingEffect);

		// The counter sits just above the play-now button.
		Rect onlineCounterRect = new Rect(UICamera.width - (RightColumnWidth + ColumnMargin), MenuOffset - 22, RightColumnWidth, 20);
		m_OnlineCounter = UIOnlineCounter.Create(this, "player_online_counter", onlineCounterRect, null);

		m_MiniButtonsContainer = UIMiniButtonsHD.Create(m_UnderAdNode, "mini_buttons",
			new Rect(UICamera.width - (RightColumnWidth + ColumnMargin) - MiniButtonsMargin,
			         MenuOffset + PlayNowButtonHeight + MiniButtonsOffset - MiniButtonsMargin,
			         RightColumnWidth + MiniButtonsMargin * 2, RightColumnWidth + MiniButtonsMargin * 2 + 20),
			2, 2, MiniButtonsMargin);
	}

	protected override void ChangeCategoryType(bool _IsProCategory)
	{
	}
}
