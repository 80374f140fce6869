/*
 * Builds the casino main menu's right column. A play-now button at the top shows an icon that
 * matches the current game, an online-player counter sits just above it, and a small tournament
 * button sits below it, followed by a mini-buttons grid. Once the tournament button exists, its
 * world rectangle also serves as the lobby button rectangle. Switching to the pro category forces
 * the VIP style suffix unless the VIP skin is on. After the base lobby nodes are built, the
 * play-now icon gets the current game's style again through a coroutine.
 */
using UnityEngine;

public class MenuMainHDCasino : MenuMainHD 
{
	UINode m_TournamentButton;
	UIImage m_PlayNowImage;
	
    /// <summary>
    /// Stays null until CreateRightColumnButtons has created the tournament button.
    /// </summary>
    protected override Rect? LobbyButtonRect => m_TournamentButton.IsNotNULL() ? (Rect?)m_TournamentButton.RectInWCS : null;
    
	private UIStyle PlayNowStyle
	{ 
		get 
		{
			// Any game other than these three yields null, and the icon is then created with a
			// null style.
			switch(Account.instance.CurrentGame)
			{
			case GameID.POKER:		return UIRender.GetStyle("poker_button_play_now_icon_hd");
			case GameID.ROULETTE:	return UIRender.GetStyle("button_play_now_icon_hd");
			case GameID.BLACKJACK:	return UIRender.GetStyle("blackjack_button_play_now_icon_hd");
			}
			
			return null;
		}
	}

	protected override void CreateRightColumnButtons()
	{
		m_PlayNowButton = UIButton.Create(m_UnderAdNode, "button_playnow", new Rect((float)UICamera.width - (RightColumnWidth + ColumnMargin), MenuOffset, RightColumnWidth, PlayNowButtonHeight), true, true, true, Language.Get("MAIN_PLAY_NOW"), (_GroupNode) => {
            // The icon is first created with its origin at the group's centre and then moved to
            // minus half the size, at full size. For a 200x80 group it starts at (100,40) and ends
            // as (-100,-40,200,80).
            m_PlayNowImage = UIImage.Create(_GroupNode, "button_playnow_icon", new Rect(0.5f * _GroupNode.RectInLCS.width, 0.5f * _GroupNode.RectInLCS.height, 
                                                                       _GroupNode.RectInLCS.width, _GroupNode.RectInLCS.height), PlayNowStyle);
                                                       m_PlayNowImage.RectInLCS = new Rect(-0.5f * _GroupNode.RectInLCS.width, -0.5f * _GroupNode.RectInLCS.height, 
                                                                                 _GroupNode.RectInLCS.width, _GroupNode.RectInLCS.height);
		}, UIRender.GetStyle("play_now_button_hd"), PlayNow, UIButtonHoverModificator.AppearingEffect);


        // The counter is 20 high and its top is 22 above the play-now button, which leaves a
        // 2-unit gap.
        Rect _OnlineCounterRect = new Rect((float)UICamera.width - (RightColumnWidth + ColumnMargin), MenuOffset - 22, RightColumnWidth, 20);
        
        m_OnlineCounter = UIOnlineCounter.Create(m_BeforeAdNode, "player_online_counter", _OnlineCounterRect);			
        
		
		// This rectangle is as tall as the play-now button and starts one button height plus
		// MiniButtonsOffset below MenuOffset.
		Rect countersContainerRect = new Rect((float)UICamera.width - (RightColumnWidth + ColumnMargin), 
		                                      MenuOffset + MiniButtonsOffset + PlayNowButtonHeight, 
		                                      RightColumnWidth, PlayNowButtonHeight);

		m_TournamentButton = UITournamentButtonSmall.Create(m_UnderAdNode, "tounament_button", countersContainerRect);

        var _MiniButtonsMargin = MiniButtonsMargin;

        // The rectangle is 5 wider on each side than the column and starts below two button
        // heights and two offsets, pulled up by the margin.
        var _MiniButtonsRect = new Rect((float)UICamera.width - (RightColumnWidth + ColumnMargin) - 5f, MenuOffset + PlayNowButtonHeight*2f + MiniButtonsOffset*2f - _MiniButtonsMargin, RightColumnWidth + 10f, RightColumnWidth/2f + _MiniButtonsMargin*2);
        // Two squares fit per row, so a width of 200 with a margin of 10 gives squares of 90.
        var _MiniButtonsSize = (RightColumnWidth - _MiniButtonsMargin*2)/2f;

        m_MiniButtonsContainer = UIMiniButtonsSD.Create(m_UnderAdNode, "mini_buttons", _MiniButtonsRect, _MiniButtonsSize, _MiniButtonsMargin);
	}

	protected override void ChangeCategoryType(bool _IsProCategory)
	{
		// No need to change the lobby for vip skins
		if(Account.instance.EnableVipSkin)
			return;

		if(_IsProCategory)
			EnableAttribute(new UIAttributeForceSuffix(this, UISuffix.VIP));
		else
			DisableAttribute(UIAttributeForceSuffix.ID);

	}

    protected override void CreateLobbyNodes()
    {
        base.CreateLobbyNodes();

		// The image exists only if the button's group callback ran.
		if(m_PlayNowImage.IsNotNULL())
			StartCoroutine(ChangeIconCoroutine(m_PlayNowImage, PlayNowStyle));
    }
}
