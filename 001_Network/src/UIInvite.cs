using System;
using UnityEngine;

/// <summary>
/// Invite dialog: title, reward description, progress counter and one button for each available
/// invite channel.
/// </summary>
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
        UIText uiText = UIText.Create(this, "title", new Rect(0.0f, 0.0f, RectInLCS.width, 63f), Utility.StringFormat(Language.Get("FRIENDS_INVITE_DIALOG_TITLE", false), new object[1] { (object)_Info.Descr }), UIRender.GetStyle("friends_invite_dialog_title"), false, new int?());
        Rect rect1 = new Rect(0.0f, 79f, RectInLCS.width, 309f);
        UIUtils.CreateInnerFrame(this, rect1, (System.Action<Rect>)null, false);
        // A missing or 'none' icon style takes no width, so the text column begins 60 units from
        // the frame edge.
        UISize uiSize = _Info.IconStyle == null || _Info.IconStyle == UIStyle.none ? UISize.Zero : _Info.IconStyle.SpriteSize;
        UIText.Create(this, "data0", new Rect(rect1.x, rect1.y + 14f, rect1.width, 48f), Language.Get("FRIENDS_INVITE_DIALOG_PRE_TEXT", false), UIRender.GetStyle("friends_invite_dialog_info"), false, new int?());
        UIImage.Create(this, "data1", new Rect(rect1.x, rect1.y + 62f, uiSize.width + 60f, 162f), _Info.IconStyle, false);
        UIText.Create(this, "data2", new Rect(rect1.x + uiSize.width + 60f, rect1.y + 62f, rect1.width - (uiSize.width + 60f), 162f), _Info.Text, UIRender.GetStyle("friends_invite_dialog_text"), false, new int?());
        UIText.Create(this, "data3", new Rect(rect1.x, rect1.y + 229f, rect1.width, 80f), Language.Get("FRIENDS_INVITE_DIALOG_POST_TEXT", false), UIRender.GetStyle("friends_invite_dialog_tips"), false, new int?());
        Rect rect2 = new Rect(RectInLCS.x, RectInLCS.y + 398f, 189f, 130f);
        UIUtils.CreateInnerFrame(this, rect2, (System.Action<Rect>)null, false);
        this.DrawCounters("counter", rect2, _Info);
        UIText uiText1 = UIText.Create(this, "counter_title", new Rect(rect2.x, rect2.yMax, rect2.width, 33f), Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS", false), UIRender.GetStyle("friends_invite_dialog_counter_title"), false, new int?());
        // Each available channel takes a 165-unit slot; this total centers the buttons. Two
        // channels give 330.
        float width = (InviteManager.IsSMSAvailable ? 165f : 0.0f) + (InviteManager.IsEmailAvailable ? 165f : 0.0f) + (InviteManager.IsSocialAbailable ? 165f : 0.0f);
        float height = 185f;
        // Button strip to the right of the counter frame, with a 56-unit right margin.
        Rect rect3 = new Rect(_Rect.x + 221f, _Rect.y + 368f, _Rect.width - 221f - 56f, height);
        float num1 = rect3.x + (rect3.width - width) * 0.5f;
        if (InviteManager.IsSMSAvailable)
        {
            // A 123-wide button sits in its 165 slot at offset 21.
            Rect _Rect1 = new Rect(num1 + 21f, rect3.y + (rect3.height - 185f) * 0.5f + 19f, 123f, 122f);
            UIButton uiButton = UIButton.Create(this, "button_sms", _Rect1, true, true, true, "SMS", (Action<UINode>)(_GroupNode => UIImage.Create(_GroupNode, "icon_sms", _GroupNode.RectInLCS, UIRender.GetStyle("friends_invite_dialog_button_sms_icon"), false)), UIRender.GetStyle("friends_invite_dialog_button_sms"), (Action)(() => InviteManager.InviteBySMS(_Info.Redeem)), UIButtonHoverModificator.AppearingEffect, (UIStyle)null);
            num1 += 165f;
        }
        if (InviteManager.IsEmailAvailable)
        {
            Rect _Rect1 = new Rect(num1 + 21f, rect3.y + (rect3.height - 185f) * 0.5f + 19f, 123f, 122f);
            UIButton uiButton = UIButton.Create(this, "button_email", _Rect1, true, true, true, "E-mail", (Action<UINode>)(_GroupNode => UIImage.Create(_GroupNode, "icon_email", _GroupNode.RectInLCS, UIRender.GetStyle("friends_invite_dialog_button_email_icon"), false)), UIRender.GetStyle("friends_invite_dialog_button_email"), (Action)(() => InviteManager.InviteByEMail(_Info.Redeem)), UIButtonHoverModificator.AppearingEffect, (UIStyle)null);
            num1 += 165f;
        }
        IFriendsInviter social = SocialManager.Instance as IFriendsInviter;
        // The social button depends on SocialManager implementing IFriendsInviter, not on
        // IsSocialAbailable, so it may appear while its slot was left out of the centering width.
        if (social == null || !this.IsNotNULL())
        {
            return;
        }
        Rect _Rect2 = new Rect(num1 + 21f, rect3.y + (rect3.height - 185f) * 0.5f + 19f, 123f, 122f);
        UIButton uiButton1 = UIButton.Create(this, "button_social", _Rect2, true, true, true, social.InviteFriendsLabel, (Action<UINode>)(_GroupNode => UIImage.Create(_GroupNode, "icon_social", _GroupNode.RectInLCS, social.InviteFriendsIcon, false)), social.InviteFriendsStyle, (Action)(() => InviteManager.InviteBySocial(_Info.Redeem)), UIButtonHoverModificator.AppearingEffect, (UIStyle)null);
    }

    private void DrawCounters(string _ID, Rect _Rect, InviteInfo _Info)
    {
        // Shows progress as "done/max", for example "3/10".
        string text = string.Format("{0}/{1}", (object)_Info.Progress, (object)_Info.Max);
        UIStyle style1 = UIRender.GetStyle("friends_invite_dialog_star");
        UIStyle style2 = UIRender.GetStyle("friends_invite_dialog_counter");
        float num1 = style2.CalcHeight(text, _Rect.width, true);
        // The star and the counter text are stacked and centered together vertically inside the
        // frame.
        Rect rect = new Rect(_Rect.x, _Rect.y + (_Rect.height - (style1.SpriteSize.height + (float)num1)) * 0.5f, _Rect.width, style1.SpriteSize.height);
        UIImage uiImage = UIImage.Create(this, _ID + ".image", rect, style1, false);
        UIText uiText = UIText.Create(this, _ID + ".text", new Rect(_Rect.x, rect.yMax, _Rect.width, (float)num1), text, style2, false, new int?());
    }
}
