/*
 * Pooled player avatar whose image is a UIMaskedAvatar in the Normal style state, laid out with
 * ScaleToFill.
 */
using UnityEngine;



[UIPool.PoolType]
public class UIPlayerAvatarMasked : UIPlayerAvatarBase
{
    public static UIPlayerAvatarMasked Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, bool _CheckOnline = false, bool _CheckGID = false)
    {
        UIPlayerAvatarMasked instance = UITools.CreateObject<UIPlayerAvatarMasked>(_Group, _ID);
        instance.Create(_Rect, _Profile, _CheckOnline, UIScaleMode.ScaleToFill);

        return instance;
    }

    protected override IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
    {
        return UIMaskedAvatar.Create(_Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen);
    }
}
