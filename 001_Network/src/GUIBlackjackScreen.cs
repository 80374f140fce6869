using System;
using UnityEngine;

/// <summary>
/// The full-screen node under the blackjack table's UI: it reports the touches that reach the
/// table (the 3D buttons listen to them) and leaves them unused.
/// </summary>
public class GUIBlackjackScreen : UINode
{
	#region Public

	/// <summary>A touch begins on the table.</summary>
	public event Action<UIEvent> OnTouchDown;

	/// <summary>A touch moves on the table.</summary>
	public event Action<UIEvent> OnTouchMove;

	/// <summary>A touch ends on the table.</summary>
	public event Action<UIEvent> OnTouchUp;

	public static GUIBlackjackScreen Instantiate(Blackjack _Blackjack)
	{
		GUIBlackjackScreen screen = UITools.CreateObject<GUIBlackjackScreen>(_Blackjack, "Screen");
		screen.Create(_Blackjack.RectInLCS);
		return screen;
	}

	public override UIEventType SupportEvents
	{
		get { return UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.TouchMove; }
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		if (_Event == null || _Event.IsUsed)
			return;
		UIEventType type = _Event.ClearType;
		if ((type & UIEventType.TouchDown) != 0 && OnTouchDown != null)
			OnTouchDown(_Event);
		if ((type & UIEventType.TouchMove) != 0 && OnTouchMove != null)
			OnTouchMove(_Event);
		if ((type & UIEventType.TouchUp) != 0 && OnTouchUp != null)
			OnTouchUp(_Event);
	}

	#endregion
}
