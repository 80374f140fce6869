/*
 * Builds an invite dialog from an InviteInfo. It shows a title formatted with the invite's
 * description, then a framed block with pre-text, icon, invite text and tips. A framed star and
 * counter show progress against the maximum, and a row of invite buttons follows. SMS and e-mail
 * buttons appear only when InviteManager reports them available. A social button appears only when
 * SocialManager.Instance implements IFriendsInviter. Each button passes the invite's Redeem value
 * to the matching InviteManager call. The whole layout uses fixed pixel offsets, computed once in
 * Create.
 */
using System;
using UnityEngine;

public class UIInvite : UINode
{
    public static string ID
    {
        get
        {
            return "UIContentInvite";
        }
    }

    public static UIInvite Create(UINode _Group, string _ID, Rect _Rect, InviteInfo _Info)
    {
        UIInvite uiInvite = UITools.CreateObject<UIInvite>(_Group, _ID);
        uiInvite.Create(_Rect, _Info);
        return uiInvite;
    }

    public void Create(Rect _Rect, InviteInfo _Info)
    {
        base.Create(_Rect);
        UIText uiText = UIText.Create(this, "title", new Rect(0.0f, 0.0f, RectInLCS.width, 63f), Utility.StringFormat(Language.Get("FRIENDS_INVITE_DIALOG_TITLE", false), new object[1] { _Info.Descr }), UIRender.GetStyle("friends_invite_dialog_title"), false, new int?());
        Rect infoFrameRect = new Rect(0.0f, 79f, RectInLCS.width, 309f);
        UIUtils.CreateInnerFrame(this, infoFrameRect, null, false);
        // With no icon style, the icon width counts as zero, so only the 60-pixel margin stays
        // reserved.
        UISize iconSize = _Info.IconStyle == null || _Info.IconStyle == UIStyle.none ? UISize.Zero : _Info.IconStyle.SpriteSize;
        UIText.Create(this, "data0", new Rect(infoFrameRect.x, infoFrameRect.y + 14f, infoFrameRect.width, 48f), Language.Get("FRIENDS_INVITE_DIALOG_PRE_TEXT", false), UIRender.GetStyle("friends_invite_dialog_info"), false, new int?());
        // The icon cell is the icon width plus 60. For a 100-pixel icon it is 160 wide, and data2
        // starts 160 pixels in with the frame width minus 160.
        UIImage.Create(this, "data1", new Rect(infoFrameRect.x, infoFrameRect.y + 62f, iconSize.width + 60f, 162f), _Info.IconStyle, false);
        UIText.Create(this, "data2", new Rect(infoFrameRect.x + iconSize.width + 60f, infoFrameRect.y + 62f, infoFrameRect.width - (iconSize.width + 60f), 162f), _Info.Text, UIRender.GetStyle("friends_invite_dialog_text"), false, new int?());
        UIText.Create(this, "data3", new Rect(infoFrameRect.x, infoFrameRect.y + 229f, infoFrameRect.width, 80f), Language.Get("FRIENDS_INVITE_DIALOG_POST_TEXT", false), UIRender.GetStyle("friends_invite_dialog_tips"), false, new int?());
        // The info frame spans y 79 to 388, so the counter frame starts 10 pixels below it at 398.
        Rect counterFrameRect = new Rect(RectInLCS.x, RectInLCS.y + 398f, 189f, 130f);
        UIUtils.CreateInnerFrame(this, counterFrameRect, null, false);
        this.DrawCounters("counter", counterFrameRect, _Info);
        UIText counterTitleText = UIText.Create(this, "counter_title", new Rect(counterFrameRect.x, counterFrameRect.yMax, counterFrameRect.width, 33f), Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS", false), UIRender.GetStyle("friends_invite_dialog_counter_title"), false, new int?());
        // Each available channel reserves a 165-pixel slot. For example, SMS and e-mail give 330.
        float buttonsWidth = (InviteManager.IsSMSAvailable ? 165f : 0.0f) + (InviteManager.IsEmailAvailable ? 165f : 0.0f) + (InviteManager.IsSocialAbailable ? 165f : 0.0f);
        Rect buttonsRect = new Rect(_Rect.x + 221f, _Rect.y + 368f, _Rect.width - 221f - 56f, 185f);
        // Centers the slots in the button area. For a 900-wide dialog the area is 623 wide. With
        // three slots (495) the first slot starts 64 pixels in.
        float buttonX = buttonsRect.x + (buttonsRect.width - buttonsWidth) * 0.5f;
        if (InviteManager.IsSMSAvailable)
        {
            // The area height equals the fixed 185, so the centering term is 0 and the button sits
            // 19 below the area top. A 123-wide button sits 21 pixels into its 165 slot.
            Rect buttonRect = new Rect(buttonX + 21f, buttonsRect.y + (buttonsRect.height - 185f) * 0.5f + 19f, 123f, 122f);
            UIButton uiButton = UIButton.Create(this, "button_sms", buttonRect, true, true, true, "SMS", (Action<UINode>)(_GroupNode => UIImage.Create(_GroupNode, "icon_sms", _GroupNode.RectInLCS, UIRender.GetStyle("friends_invite_dialog_button_sms_icon"), false)), UIRender.GetStyle("friends_invite_dialog_button_sms"), (Action)(() => InviteManager.InviteBySMS(_Info.Redeem)), UIButtonHoverModificator.AppearingEffect, (UIStyle)null);
            // Moves to the next slot so the following button does not overlap.
            buttonX += 165f;
        }
        if (InviteManager.IsEmailAvailable)
        {
            Rect buttonRect = new Rect(buttonX + 21f, buttonsRect.y + (buttonsRect.height - 185f) * 0.5f + 19f, 123f, 122f);
            UIButton uiButton = UIButton.Create(this, "button_email", buttonRect, true, true, true, "E-mail", (Action<UINode>)(_GroupNode => UIImage.Create(_GroupNode, "icon_email", _GroupNode.RectInLCS, UIRender.GetStyle("friends_invite_dialog_button_email_icon"), false)), UIRender.GetStyle("friends_invite_dialog_button_email"), (Action)(() => InviteManager.InviteByEMail(_Info.Redeem)), UIButtonHoverModificator.AppearingEffect, (UIStyle)null);
            buttonX += 165f;
        }
        // The social button depends only on this cast, not on InviteManager.IsSocialAbailable,
        // which only affects the centering width above.
        IFriendsInviter social = SocialManager.Instance as IFriendsInviter;
        if (social == null || !this.IsNotNULL())
        {
            return;
        }
        Rect socialButtonRect = new Rect(buttonX + 21f, buttonsRect.y + (buttonsRect.height - 185f) * 0.5f + 19f, 123f, 122f);
        // Label, icon and style come from the social provider rather than fixed style names.
        UIButton socialButton = UIButton.Create(this, "button_social", socialButtonRect, true, true, true, social.InviteFriendsLabel, (Action<UINode>)(_GroupNode => UIImage.Create(_GroupNode, "icon_social", _GroupNode.RectInLCS, social.InviteFriendsIcon, false)), social.InviteFriendsStyle, (Action)(() => InviteManager.InviteBySocial(_Info.Redeem)), UIButtonHoverModificator.AppearingEffect, (UIStyle)null);
    }

    private void DrawCounters(string _ID, Rect _Rect, InviteInfo _Info)
    {
        // Shows progress over maximum, for example 3 of 10 gives "3/10".
        string text = string.Format("{0}/{1}", _Info.Progress, _Info.Max);
        UIStyle starStyle = UIRender.GetStyle("friends_invite_dialog_star");
        UIStyle counterStyle = UIRender.GetStyle("friends_invite_dialog_counter");
        float textHeight = counterStyle.CalcHeight(text, _Rect.width, true);
        // Centers the star and text together vertically. With a 130 frame, a 60 star and a 30
        // text, the star starts 20 below the frame top and the text right under it.
        Rect starRect = new Rect(_Rect.x, _Rect.y + (_Rect.height - (starStyle.SpriteSize.height + textHeight)) * 0.5f, _Rect.width, starStyle.SpriteSize.height);
        UIImage uiImage = UIImage.Create(this, _ID + ".image", starRect, starStyle, false);
        UIText uiText = UIText.Create(this, _ID + ".text", new Rect(_Rect.x, starRect.yMax, _Rect.width, textHeight), text, counterStyle, false, new int?());
    }
}
