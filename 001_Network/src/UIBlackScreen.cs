using UnityEngine;

/// <summary>
/// A dimming layer over its rect that takes the touches falling on it, so nothing behind reacts.
/// </summary>
[AddComponentMenu("UI/Black Screen")]
public class UIBlackScreen : UINode
{
	public static UIBlackScreen Create(UINode _Group, string _ID, Rect _Rect)
	{
		UIBlackScreen screen = UITools.CreateObject<UIBlackScreen>(_Group, _ID);
		screen.Create(_Rect);
		screen.Color = new Color(0f, 0f, 0f, 0.5f);
		return screen;
	}

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp | UIEventType.Scroll | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe; }
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		if (this.IsNULL()) return;
		if (HitTest(_Event.Position)) UseEvent(_Event);
		base.OnProcessEvent(_Event);
	}
}
