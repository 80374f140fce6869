/*
 * A web image that becomes clickable: when an action is given, the image nodes it creates are
 * buttons that run that action, with an optional hover modifier.
 */
using UnityEngine;

public class UIWebButton : UIWebImage
{
    private System.Action m_Action;
    private UIButtonHoverModificator m_HoverModificator;

    static public UIWebButton Create(UINode _Group, string _ID, Rect _Rect, UIStyle _IconStyle, UIStyle _BackgroundStyle, bool _Loader = false, System.Action _Action = null, UIButtonHoverModificator _HoverModificator = null)
    {
        UIWebButton lNode = UITools.CreateObject<UIWebButton>(_Group, _ID);
        lNode.Create(_Rect, _IconStyle, _BackgroundStyle, _Loader, _Action, _HoverModificator);
        return lNode;
    }

    private void Create(Rect _Rect, UIStyle _IconStyle, UIStyle _BackgroundStyle, bool _Loader, System.Action _Action, UIButtonHoverModificator _HoverModificator)
    {
        // The action and hover modifier must be stored before base.Create, because base.Create
        // calls CreateImage, which reads them.
        m_Action = _Action;
        m_HoverModificator = _HoverModificator;
        base.Create(_Rect, _IconStyle, _BackgroundStyle, _Loader, UIScaleMode.ScaleToFit, UIReflectType.None);
    }

    /// <summary>
    /// With an action, each image built here, both the real image and any background, is a
    /// text-less UIButton; without one, it falls back to a plain image.
    /// </summary>
    protected override IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
    {
        if(m_Action != null)
            return UIButton.Create(_Group, _ID, _Rect, string.Empty, _Style, m_Action, m_HoverModificator);

        return base.CreateImage(_Group, _ID, _Rect, _Style, _AlwaysOnScreen);
    }
}
