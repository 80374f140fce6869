/*
 * Spins the wheel's Rigidbody from a start pose. While Restart has attached a Track, each Sample
 * call appends the wheel's y rotation to it as a timed key, and Stop stores the final spin rate
 * and detaches the track. Replay instead drives the y angle from a stored Track each frame, and
 * SampleKey poses the wheel at one recorded key.
 */
using System;
using UnityEngine;

/// <summary>
/// Pairs a wheel speed choice with its starting spin speed, set in the inspector.
/// </summary>
[Serializable]
internal class WheelSpeedDesc
{
	[SerializeField]
	public WheelSpeed m_WheelSpeed;
	[SerializeField]
	public float m_Speed;
}

[AddComponentMenu("Scripts/Physics/Wheel")]
public class PhysicsWheel : MonoBehaviour
{
	[SerializeField]
	private WheelSpeedDesc[] m_SpeedMap;

	private Vector3 m_StartPoint = Vector3.zero;
	private Quaternion m_StartRot = Quaternion.identity;
	private Track m_RecTrack;
	private bool m_Replaying;
	private Track m_ReplayingTrack;
	private float m_ReplayingTimer;

	public WheelSpeed WheelSpeed
	{
		get
		{
			return TrackRecordMenu.WheelSpeed;
		}
	}

	/// <summary>
	/// Returns the first m_SpeedMap entry matching the menu's speed, or 0 if none matches, in which
	/// case Restart adds no spin.
	/// </summary>
	public float StartWhellSpeed
	{
		get
		{
			foreach (var _SpeedDesc in this.m_SpeedMap)
			{
				if (_SpeedDesc.m_WheelSpeed == this.WheelSpeed)
					return _SpeedDesc.m_Speed;
			}
			return 0;
		}
	}

	/// <summary>
	/// The start pose is captured once; Restart and Replay both return the wheel to it.
	/// </summary>
	void Start()
	{
		this.m_StartPoint = base.transform.position;
		this.m_StartRot = base.transform.rotation;
	}

	void Update()
	{
		if (this.m_Replaying && this.m_ReplayingTrack != null)
		{
			// The angle comes from ApproximateWhellAngle at the elapsed seconds. Playback ends
			// once the timer reaches AnimationDuration, leaving the wheel at its last pose.
			this.m_ReplayingTimer += Time.deltaTime;
			Vector3 _Angle = base.transform.eulerAngles;
			_Angle.y = this.m_ReplayingTrack.ApproximateWhellAngle(this.m_ReplayingTimer);
			base.transform.eulerAngles = _Angle;
			if (this.m_ReplayingTimer >=  this.m_ReplayingTrack.AnimationDuration)
			{
				this.m_Replaying = false;
			}
		}
	}

	public void Restart(PhysicsRoulette _Roulette, Track _Track)
	{
		this.m_Replaying = false;
		this.m_RecTrack = _Track;
		base.transform.position = this.m_StartPoint;
		base.transform.rotation = this.m_StartRot;
		// Velocities are cleared before the torque so the spin starts from rest.
		// ForceMode.VelocityChange applies the speed as an instant change, and the key at time 0
		// is recorded immediately.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		GetComponent<Rigidbody>().AddTorque(new Vector3(0f, this.StartWhellSpeed, 0f), ForceMode.VelocityChange);
		this.Sample(0f);
	}

	public void Stop()
	{
		if (this.m_RecTrack != null)
		{
			// The final spin about y is kept on the track before it is detached, so later Sample
			// calls add nothing.
			this.m_RecTrack.LastWheelSpeed = GetComponent<Rigidbody>().angularVelocity.y;
		}
		this.m_RecTrack = null;
	}

	public void Sample(float _Time)
	{
		if (this.m_RecTrack != null)
		{
			this.m_RecTrack.WheelKeys.Add(new Track.WheelAnimKey(_Time, transform.eulerAngles.y));
		}
	}

	public void Replay(Track _Track)
	{
		this.m_Replaying = true;
		this.m_ReplayingTrack = _Track;
		this.m_ReplayingTimer = 0f;
		base.transform.position = this.m_StartPoint;
		base.transform.rotation = this.m_StartRot;
	}

	public void SampleKey(Track _Track, int _Key)
	{
		// Ends replay so that Update does not overwrite this pose; _Key must be a valid WheelKeys
		// index.
		this.m_Replaying = false;
		var _angle = transform.eulerAngles;
		_angle.y = _Track.WheelKeys[_Key].Angle;
		transform.eulerAngles = _angle;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
	}
}
