/*
 * Pooled player avatar whose image is laid out by the base class with ScaleToFillCrop.
 */
using UnityEngine;


[UIPool.PoolType]
public class UIPlayerAvatar : UIPlayerAvatarBase
{
    public static UIPlayerAvatar Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, bool _CheckOnline = false)
    {
        UIPlayerAvatar instance = UITools.CreateObject<UIPlayerAvatar>(_Group, _ID);
		instance.Create(_Rect, _Profile, _CheckOnline, UIScaleMode.ScaleToFillCrop);

        return instance;
    }
}
