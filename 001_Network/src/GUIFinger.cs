using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The roulette tutorial's pointing finger (GUITutorial): Tap walks the finger (UIFinger) to a
/// point and taps it, telling the tutorial when it moves, when it touches and when it is done.
/// ReTap and CheckTapTarget follow a target that moved (the camera turns); Disappear takes the
/// finger off the screen, Hide puts it away at once. InProgress is true while a tap runs.
/// </summary>
public class GUIFinger : UINode
{
	#region Constants

	private const float MOVE_DURATION = TwinTime.TimeFactor * 1.0f;
	private const float PAUSE = TwinTime.TimeFactor * 0.3f;
	private const float TAP_DURATION = TwinTime.TimeFactor * 0.3f;
	private const float REMOVE_DURATION = TwinTime.TimeFactor * 0.7f;
	/// <summary>A target that moved less than this (UI units) is not followed.</summary>
	private const float RETARGET_DISTANCE = 8f;

	#endregion

	#region Fields

	private UIFinger m_Finger;
	private Coroutine m_Routine;
	private Vector2 m_Target;
	private bool m_Touched;

	private Action m_OnTouchDown;
	private Action m_OnMove;
	private Action m_OnFinished;
	private int m_Count;
	private bool m_FromOutside;
	private bool m_RemoveAtEnd;

	#endregion

	#region Properties

	/// <summary>True while a tap (or the leaving of the screen) runs.</summary>
	public bool InProgress { get; private set; }

	/// <summary>The point the finger goes to.</summary>
	public Vector2 Target { get { return m_Target; } }

	#endregion

	#region Create

	public static GUIFinger Instantiate(UINode _Group)
	{
		GUIFinger finger = UITools.CreateObject<GUIFinger>(_Group, "GUIFinger");
		finger.Create(_Group.IsNotNULL() ? new Rect(0f, 0f, _Group.RectInLCS.width, _Group.RectInLCS.height) : UICamera.viewPort);
		return finger;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		m_Finger = UIFinger.Instantiate(this);
	}

	#endregion

	#region Public

	/// <summary>
	/// Walks to _Point and taps it _Count times. _OnMove is told when the finger sets off,
	/// _OnTouchDown at each touch, _OnFinished at the end. _FromOutside starts from the rest
	/// position off the screen; _RemoveAtEnd takes the finger off the screen after the last tap.
	/// </summary>
	public void Tap(Action _OnTouchDown, Action _OnMove, Action _OnFinished, Vector2 _Point, int _Count, bool _FromOutside, bool _RemoveAtEnd)
	{
		Stop();
		m_OnTouchDown = _OnTouchDown;
		m_OnMove = _OnMove;
		m_OnFinished = _OnFinished;
		m_Count = Mathf.Max(1, _Count);
		m_FromOutside = _FromOutside;
		m_RemoveAtEnd = _RemoveAtEnd;
		m_Target = _Point;
		StartTap();
	}

	/// <summary>Taps again, at _Point, with the callbacks of the last Tap.</summary>
	public void ReTap(Vector2 _Point)
	{
		Stop();
		m_Target = _Point;
		m_FromOutside = false;
		StartTap();
	}

	/// <summary>Follows a target that moved while the finger is still on its way to it.</summary>
	public void CheckTapTarget(Vector2 _Point)
	{
		if (!InProgress || m_Touched)
			return;
		if ((m_Target - _Point).magnitude > RETARGET_DISTANCE)
			ReTap(_Point);
	}

	/// <summary>Takes the finger off the screen (no callbacks are told any more).</summary>
	public void Disappear()
	{
		Stop();
		m_OnTouchDown = null;
		m_OnMove = null;
		m_OnFinished = null;
		if (m_Finger.IsNULL())
			return;
		InProgress = true;
		m_Routine = StartCoroutine(DisappearRoutine());
	}

	/// <summary>Puts the finger away at once.</summary>
	public void Hide()
	{
		Stop();
		m_OnTouchDown = null;
		m_OnMove = null;
		m_OnFinished = null;
		if (m_Finger.IsNotNULL())
			m_Finger.Reset();
	}

	#endregion

	#region Private

	private void StartTap()
	{
		if (m_Finger.IsNULL() || !gameObject.activeInHierarchy)
			return;
		InProgress = true;
		m_Touched = false;
		m_Routine = StartCoroutine(TapRoutine());
	}

	private void Stop()
	{
		if (m_Routine != null)
		{
			StopCoroutine(m_Routine);
			m_Routine = null;
		}
		if (m_Finger.IsNotNULL())
			m_Finger.StopAllCoroutines();
		InProgress = false;
		m_Touched = false;
	}

	private IEnumerator TapRoutine()
	{
		if (m_FromOutside)
			m_Finger.Reset();

		if (m_OnMove != null)
			m_OnMove();

		yield return m_Finger.StartCoroutine(m_Finger.Move(m_Target, MOVE_DURATION));
		yield return new WaitForSeconds(PAUSE);

		for (int i = 0; i < m_Count; i++)
		{
			yield return m_Finger.StartCoroutine(m_Finger.TouchDown(TAP_DURATION));
			m_Touched = true;
			if (m_OnTouchDown != null)
				m_OnTouchDown();
			yield return m_Finger.StartCoroutine(m_Finger.TouchUp(TAP_DURATION));
			if (i + 1 < m_Count)
				yield return new WaitForSeconds(PAUSE);
		}

		if (m_RemoveAtEnd)
		{
			yield return new WaitForSeconds(PAUSE);
			yield return m_Finger.StartCoroutine(m_Finger.UntouchAndRemove(0f, REMOVE_DURATION));
		}

		m_Routine = null;
		InProgress = false;
		m_Touched = false;
		Action finished = m_OnFinished;
		if (finished != null)
			finished();
	}

	private IEnumerator DisappearRoutine()
	{
		yield return m_Finger.StartCoroutine(m_Finger.UntouchAndRemove(0f, REMOVE_DURATION));
		m_Routine = null;
		InProgress = false;
	}

	#endregion
}
