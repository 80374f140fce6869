/*
 * HD main menu variant that drops the lobby button, since LobbyButtonRect returns null, and builds
 * its own right column. The column holds a play-now button, an online player counter just above it
 * and a container of mini buttons below it. Category switching is overridden to do nothing.
 */
using UnityEngine;

public class MenuMainHDRoulettist : MenuMainHD
{   
    protected override System.Nullable<Rect> LobbyButtonRect
    {
        get
        {
            return null;
        }
    }


    protected override void CreateRightColumnButtons()
    {
        // All three controls share the left edge UICamera.width - (RightColumnWidth +
        // ColumnMargin), so they line up as one column against the right edge of the screen.
        m_PlayNowButton = UIButton.Create
            ( 
                m_UnderAdNode, "button_playnow",
                new Rect(UICamera.width - (RightColumnWidth + ColumnMargin), MenuOffset,  RightColumnWidth, PlayNowButtonHeight),  
                true, true, true,
                Language.Get("MAIN_PLAY_NOW"),
                delegate(UINode _GroupNode)
                {
                    UIImage.Create(_GroupNode, "button_playnow_icon", _GroupNode.RectInLCS, UIRender.GetStyle("button_play_now_icon_hd"), false);
                },
                UIRender.GetStyle("play_now_button_hd"), 
                PlayNow,
                UIButtonHoverModificator.AppearingEffect,
                null
            );
        

        // The counter is 20 high and placed 22 above MenuOffset, which leaves a 2-unit gap above
        // the top of the play-now button.
        Rect _OnlineCounterRect = new Rect(UICamera.width - (RightColumnWidth + ColumnMargin),
                                             MenuOffset - 22,
                                             RightColumnWidth, 20);

        m_OnlineCounter = UIOnlineCounter.Create(this, "player_online_counter", _OnlineCounterRect, null);

        // The container sits MiniButtonsOffset below the play-now button and is widened by
        // MiniButtonsMargin on each side, with 20 extra height.
        m_MiniButtonsContainer = UIMiniButtonsHD.Create(m_UnderAdNode, "mini_buttons", 
                                                      new Rect(UICamera.width - (RightColumnWidth + ColumnMargin) - MiniButtonsMargin,
                                                               MenuOffset + PlayNowButtonHeight + MiniButtonsOffset - MiniButtonsMargin,
                                                               RightColumnWidth + MiniButtonsMargin * 2, RightColumnWidth + MiniButtonsMargin * 2 + 20) ,
                                                      2, 2, MiniButtonsMargin);

    }

    protected override void ChangeCategoryType(bool _IsProCategory)
    {
    }
}
