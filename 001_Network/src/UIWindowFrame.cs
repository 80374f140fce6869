/*
 * Builds a dialog window: the caller's content is laid out first, and a frame and background sized
 * to fit it are then built behind it, with an optional close button. The overloads choose padding,
 * background, rays and tile styles. The frame style depends on whether a close action exists.
 */
using UnityEngine;

public class UIWindowFrame : UINode
{
    /// <summary>
    /// Returns a new instance on every read, so changing the returned padding does not affect other
    /// windows.
    /// </summary>
    static public RectOffset STANDARD_PADDING { get { return new RectOffset(15, 15, 15, 15); } }
    /// <summary>
    /// Receives the content group and the padded inner rect, and returns the rect the content
    /// actually used.
    /// </summary>
    public delegate Rect CreateContentMethod(UINode _Group, Rect _Rect);
    

    static public UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, System.Action _CloseAction)
    {
        return Create(_Group, _ID,  _Rect, _CreateContent, _CloseAction, STANDARD_PADDING, false);
    }

    static public UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, System.Action _CloseAction, RectOffset _Padding, bool _Dark)
    {
        UIWindowFrame lNode = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
        lNode.Create(_Rect, _CreateContent, _CloseAction, _Padding, UIUtils.GetWindowFrameStyle(_CloseAction != null), _Dark ? UIRender.GetStyle("dialog_background_dark") : UIRender.GetStyle("dialog_background"), UIStyle.none, UIStyle.none);
        return lNode;
    }
	
	static public UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, System.Action _CloseAction, UIStyle _Background, bool _Rays = false, bool _MiniTile = false)
	{
		UIWindowFrame lNode = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
        lNode.Create(_Rect, _CreateContent, _CloseAction, STANDARD_PADDING, UIUtils.GetWindowFrameStyle(_CloseAction != null), _Background, _Rays ? UIRender.GetStyle("dialog_rays") : UIStyle.none, _MiniTile ? UIRender.GetStyle("button_tile") : UIRender.GetStyle("button_tile_2"));
		return lNode;
	}

    static public UIWindowFrame Create(UINode _Group, string _ID, Rect _Rect, CreateContentMethod _CreateContent, System.Action _CloseAction, RectOffset _Padding, UIStyle _Background, bool _Rays, UIStyle _MiniTileStyle)
    {
        UIWindowFrame lNode = UITools.CreateObject<UIWindowFrame>(_Group, _ID);
        lNode.Create(_Rect, _CreateContent, _CloseAction, _Padding, UIUtils.GetWindowFrameStyle(_CloseAction != null), _Background, _Rays ? UIRender.GetStyle("dialog_rays") : UIStyle.none, _MiniTileStyle);
        return lNode;
    }

    public void Create(Rect _Rect, CreateContentMethod _CreateContent, System.Action _CloseAction, RectOffset _Padding, UIStyle _Frame, UIStyle _Background, UIStyle _Rays, UIStyle _Tile)
    {
        base.Create(_Rect);

        UINode window       = UINode.Create(this, "window", RectInLCS);
        UINode content      = UINode.Create(this, "content", RectInLCS);

        if(_CreateContent != null)
            RectInLCS = _Padding.Add(_CreateContent(content, _Padding.Remove(RectInLCS)));

        // CreateDialogFrame returns the frame's rect, which becomes the node's final rect.
        RectInLCS = UIUtils.CreateDialogFrame(window, "frame", RectInLCS, _Frame, _Background, _Rays, _Tile);

        // Both children are resized to the final rect, since they were created before it was
        // known.
        window.RectInLCS = RectInLCS;
        content.RectInLCS = RectInLCS;

        // The close button appears only with a close action, matching the frame style chosen by
        // GetWindowFrameStyle(_CloseAction != null).
        if(_CloseAction != null)
            UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, _Frame, _CloseAction);
    }
}
