/*
 * Builds a reward card for one achievement: an inner frame, a tinted background, a glow, a
 * centered 128 icon and, for groups of another game, a banner with that game's title and an
 * optional icon. The tint depends on the VIP suffix and is reapplied when a force-suffix attribute
 * is attached.
 */
using UnityEngine;

public class UIAchievementReward : UINode
{
    private UIImage m_Background;

    public static UIAchievementReward Create(UINode _Parent, string _ID, Rect _Rect, AchievementDescr _Descr)
    {
        UIAchievementReward result = UITools.CreateObject<UIAchievementReward>(_Parent, _ID);

        result.Create(_Rect, _Descr);

        return result;
    }

    private Color32 BackgroundColor
    {
        get { return ExtensionUINode.HasVipSuffix(this) ? new Color32(97, 23, 30, 255) : new Color32(65, 35, 89, 255); }
    }

    private void Create(Rect _Rect, AchievementDescr _Descr)
    {
        base.Create(_Rect);

        UIImage.Create(this,"inner_frame",RectInLCS,UIRender.GetStyle("menu_inner_frame"));

        // Inset 4 on every side so the frame edge stays visible around the tint.
        Rect backgroundRect = new RectOffset(4,4,4,4).Remove(RectInLCS);

        m_Background = UIImage.Create(this,"background",backgroundRect,UIRender.GetStyle("white_pattern"));
        m_Background.Color = BackgroundColor;

        UIImage.Create(this,"glow",RectInLCS,UIRender.GetStyle("notification_glow"));

        Rect iconRect = new RectOffs(20,-20,40,0).Add(RectInLCS);

        float iconSize = 128;

        // Centers a 128 square inside the area computed above.
        iconRect = new Rect(iconRect.x + (iconRect.width - iconSize) * 0.5f,iconRect.y + (iconRect.height - iconSize) * 0.5f,iconSize,iconSize);

        UIAchievementIcon.Create(this,"icon",iconRect,_Descr,null);

        CreateFlag(this,_Descr);
    }

    private void CreateFlag(UINode _Parent, AchievementDescr _Descr)
    {
        AchievementGroup group = AchievementManager.instance.GetAchievementGroup(_Descr.GroupID);

        // No banner for unknown groups or for groups not flagged as another game's content.
        if (group == null || !AchievementManager.instance.IsOtherGameContent(group.GID))
        {
            return;
        }

        string flagText = GetFlagText(group.GID);

        // An empty or null title also skips the banner, before any banner node is created.
        if (string.IsNullOrEmpty(flagText))
        {
            return;
        }

        UIStyle flagStyle = UIRender.GetStyle("notification_flag");

        // 200 by 60, placed 80 above the bottom and shifted left by the style's left border so it
        // overhangs the card.
        UIImage flag = UIImage.Create(_Parent,"game_banner",new Rect(-flagStyle.Border.left + 4,_Parent.RectInLCS.height - 80f,200,60),flagStyle);

        const float flagIconPadding = 10;

        float flagTextOffsetX = 0;

        UIStyle flagIconStyle = GetFlagIconStyle(group.GID);

        if (flagIconStyle != null)
        {
            // A square inset 10 from top and bottom: on the 60-high flag the icon is 40 by 40,
            // starting 20 in from the flag's left.
            Rect flagIconRect = new Rect(flag.Rect.x + flagIconPadding + 10,flag.Rect.y + flagIconPadding - flagStyle.Padding.top,flag.Rect.height - flagIconPadding * 2,flag.Rect.height - flagIconPadding * 2);

            // A style with a sprite request is drawn by UIWebImage, any other by a plain UIImage.
            if (flagIconStyle.StateNormal.SpriteRequest != null)
            {
                UIWebImage.Create(_Parent, "flag_icon", flagIconRect, flagIconStyle, false, true);
            }
            else
            {
                UIImage.Create(_Parent,"flag_icon",flagIconRect,flagIconStyle);
            }

            // The text starts past the icon, 60 - 5 = 55 units in.
            flagTextOffsetX += flag.Rect.height - 5;
        }

        UIStyle flagTextStyle = UIRender.GetStyle("notification_flag_text");

        // Use "Center" style if no flag icon.
        if (flagIconStyle == null)
        {
            // Alignment is set on a new UIStyle built from the shared one, not on the instance
            // GetStyle returned.
            flagTextStyle = new UIStyle(flagTextStyle);
            flagTextStyle.Alignment = TextAnchor.MiddleCenter;
        }

        UIText.Create(flag,"game_banner_text",new RectOffs(flagTextOffsetX,0,0,0).Add(flag.RectInLCS),flagText,flagTextStyle);
    }

    private string GetFlagText(GameID _GameID)
    {
        return Account.instance.GetTitleByGameID(_GameID);
    }

    private UIStyle GetFlagIconStyle(GameID _GameID)
    {
        GameInfo info = Account.instance.GetInfoByGameID(_GameID);

        // Missing info or an IconID of zero or less means no icon, which also centers the banner
        // text.
        if (info == null || info.IconID <= 0)
        {
            return null;
        }

        return AtlasManager.instance.PrefetchGameIcon(info.IconID);
    }

    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);

        if (_Attribute is UIAttributeForceSuffix && ExtensionUINode.IsNotNULL(m_Background))
        {
            m_Background.Color = BackgroundColor;
        }
    }
}
