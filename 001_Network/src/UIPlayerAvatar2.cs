/*
 * Player avatar drawn as a UICircleImage with a colored outline. The short Create overload uses a
 * fixed orange (255, 128, 5), and both overloads end in the base Create with ScaleToFill.
 */
using UnityEngine;



public class UIPlayerAvatar2 : UIPlayerAvatarBase
{
	private Color m_OutlineColor;
	public static UIPlayerAvatar2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, bool _CheckOnline = false)
    {
		Color col = new Color32(255,128,5,255);
        UIPlayerAvatar2 instance = UITools.CreateObject<UIPlayerAvatar2>(_Group, _ID);
		instance.Create(_Rect, col, _Profile, _CheckOnline);

        return instance;
    }

	public static UIPlayerAvatar2 Create(UINode _Group, string _ID, Rect _Rect, Color _OutlineColor, PlayerInfo _Profile, bool _CheckOnline = false)
	{
		UIPlayerAvatar2 instance = UITools.CreateObject<UIPlayerAvatar2>(_Group, _ID);
		instance.Create(_Rect, _OutlineColor, _Profile, _CheckOnline);
		
		return instance;
	}
	
	private void Create(Rect _Rect, Color _OutlineColor, PlayerInfo _Profile, bool _CheckOnline)
	{
		// Stored first, since CreateImage reads it when the circle image is made.
		m_OutlineColor = _OutlineColor;	
		Create(_Rect, _Profile, _CheckOnline, UIScaleMode.ScaleToFill);
	}

    protected override IImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen)
    {
        UICircleImage instance = UICircleImage.Create(_Group, _ID, _Rect, _Style, _AlwaysOnScreen);
		instance.OutlineColor = m_OutlineColor;
		return instance;
    }
}
