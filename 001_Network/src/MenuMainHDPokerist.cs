/*
 * Adapts the HD main menu for poker. Its right column stacks a Play Now button, an online player
 * counter just above it, a small tournament button and a row of mini buttons. It also switches the
 * menu to the VIP suffix for pro categories. The tournament button is kept in a field so that
 * LobbyButtonRect can report where it is on screen.
 */
using UnityEngine;

/// <summary>
/// Покер. Главное меню. Версия под HD
/// </summary>
public class MenuMainHDPokerist : MenuMainHD
{
    #region Members

    private UINode m_TournamentButton;

    #endregion

    #region Properties

    /// <summary>
    /// Gives the tournament button's world-space rect, or null before that button exists.
    /// </summary>
    protected override Rect? LobbyButtonRect
    {
        get { return m_TournamentButton.IsNotNULL() ? m_TournamentButton.RectInWCS : (Rect?)null; }
    }

    #endregion

    #region Methods

    protected override void CreateRightColumnButtons()
    {
        m_PlayNowButton = UIButton.Create(
            m_UnderAdNode,
            "button_playnow",
            new Rect(
                UICamera.width - (RightColumnWidth + ColumnMargin),
                MenuOffset,
                RightColumnWidth,
                PlayNowButtonHeight),
            true,
            true,
            true,
            Language.Get("MAIN_PLAY_NOW"),
            _GroupNode =>
            {
                UIImage.Create(_GroupNode, "button_playnow_icon", _GroupNode.RectInLCS, UIRender.GetStyle("poker_button_play_now_icon_hd"));
            },
            UIRender.GetStyle("play_now_button_hd"),
            PlayNow,
            UIButtonHoverModificator.AppearingEffect);

        // The counter is a 20-high strip placed 22 above the Play Now button, so it ends 2 above
        // it.
        var onlinecounter_rect = new Rect(
            UICamera.width - (RightColumnWidth + ColumnMargin),
            MenuOffset - 22,
            RightColumnWidth,
            20);

        m_OnlineCounter = UIOnlineCounter.Create(
            m_BeforeAdNode,
            "player_online_counter",
            onlinecounter_rect);

        // This goes one button height plus MiniButtonsOffset below Play Now, with the same width
        // and height.
        m_TournamentButton = UITournamentButtonSmall.Create(
            m_UnderAdNode,
            "tounament_button",
            new Rect(
                UICamera.width - (RightColumnWidth + ColumnMargin),
                MenuOffset + MiniButtonsOffset + PlayNowButtonHeight,
                RightColumnWidth,
                PlayNowButtonHeight));

        // The mini buttons start under the two stacked buttons, raised by the margin, and are 10
        // wider and 5 further left than the column; each one is half the column width minus one
        // margin.
        m_MiniButtonsContainer = UIMiniButtonsSD.Create(
            m_UnderAdNode,
            "mini_buttons",
            new Rect(
                UICamera.width - (RightColumnWidth + ColumnMargin) - 5,
                MenuOffset + PlayNowButtonHeight * 2 + MiniButtonsOffset * 2 - MiniButtonsMargin,
                RightColumnWidth + 10,
                RightColumnWidth / 2 + MiniButtonsMargin * 2),
            (RightColumnWidth - MiniButtonsMargin * 2) / 2,
            MiniButtonsMargin);
    }

    /// <summary>
    /// With the VIP skin enabled nothing changes; otherwise a pro category forces the VIP suffix
    /// and any other category removes that forced suffix.
    /// </summary>
    protected override void ChangeCategoryType( bool _IsProCategory )
    {
        if(Account.instance.EnableVipSkin)
        {
            return;
        }
        else if(_IsProCategory)
            EnableAttribute(new UIAttributeForceSuffix(this, UISuffix.VIP));
        else
            DisableAttribute(UIAttributeForceSuffix.ID);
    }

    #endregion


}
