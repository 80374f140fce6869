/*
 * Support category row in a selectable list: a square icon as tall as the row on the left and a
 * localized title filling the rest of the width. The static helpers map the four listed
 * SupportType values to an icon style and a title key; any other value gives null for both.
 */
using UnityEngine;

public class UISupportCategoryView : UIObjectsListItemSelective
{
    public static UISupportCategoryView Create(UINode _Group, string _ID, Rect _Rect, SupportType _Type, string _Background)
    {
        UISupportCategoryView container = UITools.CreateObject<UISupportCategoryView>(_Group, _ID);
        container.Create(_Rect, _Type, _Background);
        return container;
    }

    private void Create(Rect _Rect, SupportType _Type, string _Background)
    {
        base.Create(_Rect, _Background);

        // The icon is height × height, so a 400×60 row gets a 60×60 icon and a title 340 wide
        // starting at x 60.
        UIImage.Create(this, "icon", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.height, RectInLCS.height), GetIconByType(_Type));
        UIText.Create(this, "title", new Rect(RectInLCS.x + RectInLCS.height,
            RectInLCS.y, RectInLCS.width - RectInLCS.height, RectInLCS.height),
            GetTitleByType(_Type), UIRender.GetStyle("events_category_title"));
    }

    private static UIStyle GetIconByType(SupportType _Type)
    {
        switch (_Type)
        {
            case SupportType.Finance:
                return UIRender.GetStyle("support_icon_finance");

            case SupportType.Technical:
                return UIRender.GetStyle("support_icon_tech");

            case SupportType.Profile:
                return UIRender.GetStyle("support_icon_profile");

            case SupportType.Complain:
                return UIRender.GetStyle("support_icon_complain");
        }

        // Types not listed above fall through to here, so the icon is given a null style.
        return null;
    }

    private static string GetTitleByType(SupportType _Type)
    {
        switch (_Type)
        {
            case SupportType.Finance:
                return Language.Get("SUPPORT_CATEGORY_FINANCE");

            case SupportType.Technical:
                return Language.Get("SUPPORT_CATEGORY_TECH");

            case SupportType.Profile:
                return Language.Get("SUPPORT_CATEGORY_PROFILE");

            case SupportType.Complain:
                return Language.Get("SUPPORT_CATEGORY_COMPLAIN");
        }

        // As with the icon, an unlisted type yields a null title text.
        return null;
    }
}
