/*
 * Lays out the phone lobby on top of the shared MenuMain. The layout overrides give the base class
 * the sizes it needs: the profile rect, the friend offset and the lobby rects. OnCreateMenu then
 * adds a centre area and a right-hand column under m_UnderAdNode. That column holds the play-now
 * button, the lobby button and the mini-button block. Everything starts one margin below the SD
 * menu bar. Selecting a friend also opens MenuLobby for the account's current game. The ad view
 * switches only show or hide the ads in the single fade area.
 */
using UnityEngine;

/// <summary>
/// The SD lobby (phones): the SD menu bar, the profile and the friend list on the left, the
/// play-now and lobby buttons and the mini buttons on the right. The lobby button opens the table
/// list of the current game (MenuLobby); ads take the lower middle of the screen.
/// </summary>
public class MenuMainSD : MenuMain
{
	#region Constants

	private const float MARGIN = 10f;
	private const float FRIEND_SIZE = 60f;
	private const float BUTTON_HEIGHT = 90f;

	#endregion

	#region Fields

	private UIButton m_LobbyButton;
	private UINode m_CenterNode;

	#endregion

	#region Layout

	/// <summary>
	/// Content starts one margin below the SD menu bar, so with a 60-high bar the top is 70.
	/// </summary>
	private float Top { get { return UIMenuBarSD.ViewHeight + MARGIN; } }

	/// <summary>
	/// 180 wide. The left profile and friends column and the right button column both use this
	/// width.
	/// </summary>
	private float ColumnWidth { get { return FRIEND_SIZE * 3f; } }

	protected override float FriendSize { get { return FRIEND_SIZE; } }

	protected override Rect ProfileRect { get { return new Rect(MARGIN, Top, ColumnWidth, FRIEND_SIZE); } }

	protected override Vector2 FriendsOffset { get { return new Vector2(MARGIN, Top + FRIEND_SIZE + 5f); } }

	/// <summary>
	/// Gives null until OnCreateMenu has made the centre node, so readers must allow for a missing
	/// rect.
	/// </summary>
	protected override Rect? LobbyCenterRect
	{
		get { return m_CenterNode.IsNotNULL() ? (Rect?)m_CenterNode.RectInWCS : null; }
	}

	protected override Rect? LobbyButtonRect
	{
		get { return m_LobbyButton.IsNotNULL() ? (Rect?)m_LobbyButton.RectInWCS : null; }
	}

	#endregion

	#region Create

	protected override void OnCreateMenu(PlayerInfo _Selected)
	{
		base.OnCreateMenu(_Selected);

		float width = RectInLCS.width;
		// Left edge of the right column. For a 960-wide menu, right = 960 - 180 - 10 = 770.
		float right = width - ColumnWidth - MARGIN;

		// The centre starts at 180 + 20 = 200. For a 960 width it is 770 - 180 - 30 = 560 wide, so
		// it ends at 760, 10 short of the right column. It runs down to one margin above the
		// bottom.
		m_CenterNode = UINode.Create(m_UnderAdNode, "center", new Rect(ColumnWidth + MARGIN * 2f, Top, right - ColumnWidth - MARGIN * 3f, RectInLCS.height - Top - MARGIN), false);

		// Stored in the inherited field, so code in MenuMain can reach the play-now button.
		m_PlayNowButton = UIButton.Create(m_UnderAdNode, "button_playnow", new Rect(right, Top, ColumnWidth, BUTTON_HEIGHT),
			Language.Get("MAIN_PLAY_NOW"), UIRender.GetStyle("play_now_button"), PlayNow, UIButtonHoverModificator.AppearingEffect);

		// The lambda captures _Selected as it was when the menu was built, and it reads
		// Account.instance.CurrentGame only at tap time.
		m_LobbyButton = UIButton.Create(m_UnderAdNode, "button_lobby", new Rect(right, Top + BUTTON_HEIGHT + MARGIN, ColumnWidth, BUTTON_HEIGHT),
			Language.Get("MAIN_LOBBY", false, "Tables"), UIRender.GetStyle("lobby_button"),
			() => MenuLobby.Instantiate(_Selected, Account.instance.CurrentGame, true, MultiviewSlot.TopLeft), UIButtonHoverModificator.AppearingEffect);

		// The mini buttons start under the two 90-high buttons and their gaps: 70 + 2 * 100 = 270.
		float miniTop = Top + (BUTTON_HEIGHT + MARGIN) * 2f;
		int margin = (int)MARGIN;
		// The block is 90 + 20 = 110 high. (180 - 20) * 0.5 = 80 is passed with the integer margin
		// 10.
		m_MiniButtonsContainer = UIMiniButtonsSD.Create(m_UnderAdNode, "mini_buttons", new Rect(right, miniTop, ColumnWidth, ColumnWidth * 0.5f + margin * 2), (ColumnWidth - margin * 2) * 0.5f, margin);
	}

	protected override void Select(PlayerInfo _Selected)
	{
		// The base selection runs first. A null selection leaves the player on the main menu
		// without opening the lobby.
		base.Select(_Selected);
		// A selected friend's tables are in the lobby page.
		if (_Selected != null)
		{
			MenuLobby.Instantiate(_Selected, Account.instance.CurrentGame, true, MultiviewSlot.TopLeft);
		}
	}

	#endregion

	#region Tooltip and ads

	protected override void CreateSignInTooltip(string _TooltipMessageID)
	{
		// The tooltip is placed from the mini-button block's rect, so nothing shows before
		// OnCreateMenu has built the block.
		if (m_MiniButtonsContainer.IsNULL())
			return;
		// The pointer sits at the middle of the block's left edge, matching a RIGHT tooltip.
		Vector2 pointer = new Vector2(m_MiniButtonsContainer.Rect.x, m_MiniButtonsContainer.Rect.center.y);
		UITooltip.Create(m_TooltipNode, "tooltip", pointer, Language.Get("MAIN_SIGN_IN_TOOLTIP_TITLE"), UITooltip.TooltipType.RIGHT, UITooltip.Text(Language.Get(_TooltipMessageID)));
	}

	protected override UINode GetGroupForAd(Rect _BannerRect, string _PlaceID)
	{
		// Every ad goes to the fade area's root whatever the banner rect and place ID are. The
		// result is null while there is no fade area.
		return m_AdAreaWithFade != null ? m_AdAreaWithFade.Root : null;
	}

	protected override void SwitchToAdView()
	{
		if (this.IsNULL())
			return;
		UnhideAds(null);
	}

	protected override void SwitchToDefaultView()
	{
		HideAds(null);
	}

	#endregion
}
