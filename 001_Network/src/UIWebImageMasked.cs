/*
 * A UIWebImage whose image nodes are masked avatars instead of plain images; sizing, background
 * and loader logic are inherited unchanged.
 */
using UnityEngine;

public class UIWebImageMasked : UIWebImage
{
    /// <summary>
    /// Hides the base factory so callers get this type, with the same default background and loader
    /// handling.
    /// </summary>
    static new public UIWebImageMasked Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Prefetch, bool _Background = true, bool _Loader = true,UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit, UIReflectType _ReflectType = UIReflectType.None)
    {
        UIWebImageMasked lNode = UITools.CreateObject<UIWebImageMasked>(_Group, _ID);
        lNode.Create(_Rect, _Prefetch, _Background ? UIRender.GetStyle("background_web") : UIStyle.none, _Loader, _ScaleMode, _ReflectType);
        return lNode;
    }

    /// <summary>
    /// Builds both the real image and the background as UIMaskedAvatar, ignoring _AlwaysOnScreen.
    /// </summary>
    protected override IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
    {
        return UIMaskedAvatar.Create(_Group, _ID, _Rect,  UIStyleStateType.Normal, false, _Style);
    }
}
