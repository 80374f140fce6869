using UnityEngine;

/// <summary>
/// Carries a touch that starts on a chip button of the SD control bar over to the roulette table:
/// the chip button selects its chip on TouchDown (and asks the local player to drag it); the
/// moves go to the table's control round (Drag lifts the chip once the finger has moved far
/// enough, GUIDraggedChip then follows the finger), and the release drops the dragged chip on the
/// table. A quick horizontal stroke with no chip lifted is a swipe.
/// </summary>
public class GUITouchControl
{
	#region Constants

	/// <summary>The shortest stroke, as a share of the screen width, that counts as a swipe.</summary>
	private const float SWIPE_MIN_SHARE = 0.1f;

	#endregion

	#region Fields

	private readonly Roulette m_Roulette;
	private Vector2 m_StartPoint;
	private bool m_Touching;

	#endregion

	#region Properties

	/// <summary>True between TouchDown and TouchUp.</summary>
	public bool Touching
	{
		get { return m_Touching; }
	}

	#endregion

	#region Construct

	public GUITouchControl(Roulette _Roulette)
	{
		m_Roulette = _Roulette;
	}

	#endregion

	#region Touch

	/// <summary>The finger went down on a chip button.</summary>
	public void OnTouchDown(UIEvent _Event)
	{
		if (_Event == null)
			return;
		m_Touching = true;
		m_StartPoint = _Event.Position;
	}

	/// <summary>The finger moved: the dragged chip follows, or the control round may lift one.</summary>
	public void OnTouchMove(UIEvent _Event)
	{
		if (_Event == null || !m_Touching)
			return;

		if (ExtensionUINode.IsNotNULL(GUIDraggedChip.instance))
		{
			GUIDraggedChip.instance.OnProcessEvent(_Event);
			return;
		}

		IControl control = Control;
		if (control != null)
			control.Drag(_Event);
	}

	/// <summary>The finger went up: a dragged chip is dropped, a long stroke is a swipe.</summary>
	public void OnTouchUp(UIEvent _Event)
	{
		if (_Event == null || !m_Touching)
			return;
		m_Touching = false;

		if (ExtensionUINode.IsNotNULL(GUIDraggedChip.instance))
		{
			GUIDraggedChip.instance.OnProcessEvent(_Event);
			return;
		}

		IControl control = Control;
		if (control == null)
			return;

		Vector2 stroke = _Event.Position - m_StartPoint;
		if (Mathf.Abs(stroke.x) > UICamera.width * SWIPE_MIN_SHARE && Mathf.Abs(stroke.x) > Mathf.Abs(stroke.y))
			control.Swipe(m_StartPoint, _Event.Position);
	}

	#endregion

	#region Private

	private IControl Control
	{
		get { return ExtensionUINode.IsNotNULL(m_Roulette) ? m_Roulette.CurrControlRound : null; }
	}

	#endregion
}
