using System;
using UnityEngine;

/// <summary>
/// Moves a card (or any transform) over a time: each frame it calls its interpolation method
/// with the normalized time 0..1, and ends at 1. Instant actions jump to the end at once.
/// </summary>
public class BlackjackCardMoveAnimationAction : BlackjackAction
{
	#region Nested types

	/// <summary>Puts the moved object where it is at normalized time _Time (0..1).</summary>
	public delegate void InterpolateMethod(float _Time);

	#endregion

	#region Fields

	private float m_Length;
	private InterpolateMethod m_Method;
	private Action m_OnStart;
	private Action m_OnFinish;
	private bool m_Instant;
	private float m_StartTime;

	#endregion

	#region Public

	public BlackjackCardMoveAnimationAction(float _Length, InterpolateMethod _Method, Action _OnStart, Action _OnFinish)
		: this(_Length, _Method, _OnStart, _OnFinish, false)
	{
	}

	public BlackjackCardMoveAnimationAction(float _Length, InterpolateMethod _Method, Action _OnStart, Action _OnFinish, bool _Instant)
	{
		m_Length = _Length;
		m_Method = _Method;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_Instant = _Instant;
	}

	/// <summary>
	/// Moves _Victim from _From to _To: position and scale straight, rotation blended. _Local
	/// sets the local (parent-relative) pose, else the world pose.
	/// </summary>
	public static InterpolateMethod DefaultInterpolateMethod(Matrix4x4 _From, Matrix4x4 _To, Transform _Victim, bool _Local = false)
	{
		Vector3 p0 = _From.GetPosition(), p1 = _To.GetPosition();
		Quaternion r0 = _From.GetRotation(), r1 = _To.GetRotation();
		Vector3 s0 = _From.GetScale(), s1 = _To.GetScale();
		return (float _Time) =>
		{
			if (_Victim == null)
				return;
			float t = Mathf.Clamp01(_Time);
			Vector3 p = Vector3.Lerp(p0, p1, t);
			Quaternion r = Quaternion.Lerp(r0, r1, t);
			if (_Local)
			{
				_Victim.localPosition = p;
				_Victim.localRotation = r;
			}
			else
			{
				_Victim.position = p;
				_Victim.rotation = r;
			}
			_Victim.localScale = Vector3.Lerp(s0, s1, t);
		};
	}

	public override void Start()
	{
		m_StartTime = Time.time;
		if (m_OnStart != null)
			m_OnStart();
		if (m_Instant || m_Length <= 0f)
		{
			Apply(1f);
			Pop();
		}
		else
			Apply(0f);
	}

	public override void Update()
	{
		float t = (Time.time - m_StartTime) / m_Length;
		Apply(Mathf.Min(t, 1f));
		if (t >= 1f)
			Pop();
	}

	public override void Stop()
	{
		if (m_OnFinish != null)
			m_OnFinish();
	}

	public override void Abort()
	{
		Apply(1f);
	}

	#endregion

	#region Private

	private void Apply(float _Time)
	{
		if (m_Method != null)
			m_Method(_Time);
	}

	#endregion
}
