/*
 * Simulates a roulette ball with the physics engine, picks and plays its contact sounds, records
 * each step into a Track, and can play a Track back without physics. Trigger callbacks work out
 * what the ball touches and queue a SoundCollisionItem. The next collision callback also captures
 * relative velocity and impact force, then hands the queued item to SwitchSound, which plays the
 * clip and may leave a StrikeItem. Sample, called with a time value, turns the sound state or
 * pending strike into a BallAnimKey and measures the ball's speed in wheel space to tell the
 * roulette when it has settled. Restart must supply the roulette and track before sampling, while
 * Stop, Replay and SampleKey turn physics off.
 */
using UnityEngine;
using System;

#region PhysicsBall class
[AddComponentMenu("Scripts/Physics/Ball")]
public class PhysicsBall : MonoBehaviour 
{
	// static singleton
	public static PhysicsBall B21;
	public static PhysicsBall B18 = null;
	
	// type of the ball (0 for the old one, 1 for the new one)
	public BallType m_BallType;
	
	// collision events we've recently got
	private SoundCollisionItem m_CurrSoundCollision = null;

	// sound clips
	public AudioClip[] m_BallMetalStrike;			// collision sounds
	public AudioClip[] m_BallWoodStrike;			// collision sounds
	public AudioClip[] m_BallFinalStrike;			// collision sounds
	public AudioClip[] m_BallStrikeDot;				// sound when ball hit dot
	public AudioClip[] m_BallLoopWood;				// looped sound when ball moves on wood
	public AudioClip[] m_BallLoopMetal;				// looped sound when ball moves on metal
	public AudioClip[] m_BallLoopOut;				// looped sound when ball moves outside roulette


	// time when we previously hits a wall
	private float m_PrevStrikeTime = 0.0f;
	
	// time when the sound was last switched
	private float m_SoundTimeStamp = 0.0f;
	
	/// <summary>
	/// Shared sound state: the trigger callbacks write it, FixedUpdate and the trigger checks read
	/// it, and Sample records it when no strike is pending.
	/// </summary>
	private Track.BallSoundType m_CurSoundType;
	
	// sound type of the previous sample
	private Track.BallSoundType m_PrevSound = Track.BallSoundType.LOOP_WOOD;
	
	// meshes for different types of sound
	public GameObject[] m_StrikeMetalMeshes;
	public GameObject[] m_StrikeWoodMeshes;
	public GameObject[] m_StrikeFinalMeshes;
	public GameObject[] m_LoopWoodMeshes;
	public GameObject[] m_LoopMetalMeshes;
	public GameObject[] m_DotMeshes;

	public static GameObject m_SoundBall = null;
	
	// we use it to rotate and move ball
	Vector3 m_StartPoint = Vector3.zero;
	Quaternion m_StartRot = Quaternion.identity;
	
	[SerializeField]
	Vector3 m_StartForce = Vector3.left;
	
	[SerializeField]
	Vector3 m_DispForce = Vector3.left;
	
	/// <summary>
	/// Fed wheel-space speed samples by Sample; its Average decides when ComputeResult is called,
	/// and Restart clears it.
	/// </summary>
	Integral m_Integral = new Integral(5);
	
	// previous position of this ball in wheel space
	Vector3 m_PrevPos = Vector3.zero;
	
	// roulette witch is associated with this ball
	PhysicsRoulette m_Roulette;
	
	// time stamp
	float m_PrevTime = 0.0f;
	
	// track that is associated with this ball
	Track m_Track = null;
	
	// true until the ball starts rolling on wood; full volume is recorded meanwhile
	bool m_WheelSoundDelay = true;

	// register this ball by its type
	void Awake()
	{
		// Any type other than B18 is registered as B21, so a later ball of the same type replaces
		// the earlier static reference.
		if( m_BallType == BallType.B18 )
		{
			B18 = this;
		}
		else
		{
			B21 = this;
		}
	}

	// store start point and rotation
	void Start ()
	{
		// Captured once here; Restart, Replay and SampleKey all return the ball to this pose.
		m_StartPoint = transform.position;
		m_StartRot = transform.rotation;
	}
	/// <summary>
	/// A sound picked by a trigger callback and held until the next OnCollisionEnter or
	/// OnCollisionStay plays it; only the latest one is kept.
	/// </summary>
	class SoundCollisionItem
	{
		public GameObject Other { get; set; }
		public Track.BallSoundType SoundType { get; set; }
		public int Frame { get; set; }
	}
	// keep volume of the looped sound in step with the ball's speed
	void FixedUpdate()
	{
		// Only loop sounds follow speed; strike volumes are fixed when they start.
		if (m_CurSoundType == Track.BallSoundType.LOOP_WOOD ||
		    m_CurSoundType == Track.BallSoundType.LOOP_PLASTIC)
		{
			if (GetComponent<AudioSource>().isPlaying)
			{
				CalcLoopVolume();
			}
		}
	}
	/// <summary>
	/// Frame of the last trigger that updated m_StrikeSoundDPos, so all triggers in one frame share
	/// one displacement.
	/// </summary>
	int m_LastStrikeFrame = -1;
	
	// move the ball along the replayed track
	void Update ()
	{
		if (m_Replaying && m_ReplayingTrack != null)
		{
			m_ReplayingTimer += Time.deltaTime;
			// Zeroing the pose first makes Translate, which moves along local axes, land the ball
			// exactly on the recorded position instead of adding to the previous one.
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
			var pos = m_ReplayingTrack.ApproximateBallPosition(m_ReplayingTimer);
			transform.Translate(pos);
			transform.rotation = m_ReplayingTrack.ApproximateBallRotation(m_ReplayingTimer);
			// Once the timer reaches AnimationDuration the ball keeps its last pose until Replay,
			// SampleKey or Restart moves it.
			if (m_ReplayingTimer >= m_ReplayingTrack.AnimationDuration)
			{
				m_Replaying = false;
			}
		}
	}
	// relative velocity of the last collision
	Vector3 m_RelativeVelocity = Vector3.zero;
	Vector3 m_ImpactForce = Vector3.zero;
	/// <summary>
	/// Update advances m_ReplayingTimer only while m_Replaying is true and a track is set.
	/// </summary>
	private bool m_Replaying;
	private Track m_ReplayingTrack;
	private float m_ReplayingTimer;

	void OnCollisionEnter(Collision other)
	{
		m_RelativeVelocity = other.relativeVelocity;
		m_ImpactForce = other.impactForceSum;
		// The queued sound is played here, not in the trigger, so SwitchSound sees this contact's
		// impact force; with no collision callback it keeps waiting.
		if (m_CurrSoundCollision != null)
		{
			SwitchSound(m_CurrSoundCollision.SoundType);
			m_CurrSoundCollision = null;
		}
	}

	/// <summary>
	/// A strike already played by SwitchSound, kept so the next Sample records its type and volume
	/// instead of the current state.
	/// </summary>
	class StrikeItem
	{
		public Track.BallSoundType Type { get; set; }
		public float Volume { get; set; }	
	}
	StrikeItem m_LastStrike = null;
	/// <summary>
	/// Ball displacement between the frames of successive strike triggers; near zero means the ball
	/// hasn't moved since the last check.
	/// </summary>
	Vector3 m_StrikeSoundDPos = Vector3.zero;
	Vector3 m_PrevSoundStrikePos = Vector3.zero;
	/// <summary>
	/// The m_SoundTimeStamp already covered by a key; Sample marks a key IDLE when no new sound
	/// began and the source is silent.
	/// </summary>
	float m_LastTrackedSoundTimeStamp = -1;
	void OnCollisionStay(Collision other)
	{
		m_RelativeVelocity = other.relativeVelocity;
		m_ImpactForce = other.impactForceSum;
		if (m_CurrSoundCollision != null)
		{
			SwitchSound(m_CurrSoundCollision.SoundType);
			m_CurrSoundCollision = null;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		bool doCollision = false;
		float collideDist = 0.05f;
		// Triggers within 0.05 s of real time after the last queued strike are ignored, so one
		// impact touching several meshes plays once.
		if( Time.realtimeSinceStartup - m_PrevStrikeTime < collideDist )
			return;

		if (m_LastStrikeFrame != Time.frameCount)
		{
			m_StrikeSoundDPos = transform.position - m_PrevSoundStrikePos;
			m_PrevSoundStrikePos = transform.position;
			m_LastStrikeFrame = Time.frameCount;
		}
		// && binds tighter than ||, so the test passes for LOOP_PLASTIC alone, or for LOOP_WOOD
		// while the source plays and the other object isn't a dot mesh.
		if (m_CurSoundType == Track.BallSoundType.LOOP_PLASTIC || m_CurSoundType == Track.BallSoundType.LOOP_WOOD &&
			GetComponent<AudioSource>().isPlaying && !IsGameObjectIn(other.gameObject, m_DotMeshes))
		{
			// While rolling, a contact whose vertical relative speed is under 30% of the total
			// counts as glancing: (3, 0.5, 0) gives 0.5/3.04 ≈ 0.16 and returns. A zero velocity
			// gives NaN, which fails the test and lets the strike through.
			if (Mathf.Abs(m_RelativeVelocity.y) / m_RelativeVelocity.magnitude < 0.3f)
			{
				return;
			}
		}
		// Wall strikes need the ball to have moved since the previous strike frame; the dot check
		// below doesn't.
		if( m_StrikeSoundDPos.magnitude > 0.0001f )
		{
			if( IsGameObjectIn(other.gameObject, m_StrikeMetalMeshes) )
			{
				m_CurSoundType = Track.BallSoundType.METAL_STRIKE;
				doCollision = true;
			}
			else if( IsGameObjectIn(other.gameObject, m_StrikeWoodMeshes) )
			{
				m_CurSoundType = Track.BallSoundType.WOOD_STRIKE;
				doCollision = true;
			}
			else if( IsGameObjectIn(other.gameObject, m_StrikeFinalMeshes) )
			{
				m_CurSoundType = Track.BallSoundType.FINAL_STRIKE;
				doCollision = true;
			}
		}
		
		// Coming after the wall checks, a dot mesh overrides any strike type chosen above.
		if( IsGameObjectIn(other.gameObject, m_DotMeshes) )
		{
			m_CurSoundType = Track.BallSoundType.DOT;
			doCollision = true;
		}
		
		if( doCollision )
		{
			m_CurrSoundCollision = new SoundCollisionItem()
			{
				Frame = Time.renderedFrameCount,
				Other = other.gameObject,
				SoundType = m_CurSoundType
			};
			// Only strikes restart the debounce window; loop switches in OnTriggerStay leave it
			// alone.
			m_PrevStrikeTime = Time.realtimeSinceStartup;
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		bool doCollision = false;
		float kSoundOffThreshold = 0.03f;
		SphereCollider sphCol = this.gameObject.GetComponent<SphereCollider>();
		if (m_CurSoundType == Track.BallSoundType.LOOP_WOOD ||
			m_CurSoundType == Track.BallSoundType.LOOP_PLASTIC ||
			m_CurSoundType == Track.BallSoundType.NONE)
		{
			// Silences the loop when the ball's distance from the world origin is below 7.040263 +
			// radius - 0.074 + 0.01, or when contact force is almost zero. Returning here means no
			// new loop is queued this step.
			if (transform.position.magnitude - (7.040263f + sphCol.radius - 0.074f) < 0.01f ||
			    m_ImpactForce.magnitude < kSoundOffThreshold)
			{
				m_CurSoundType = Track.BallSoundType.NONE;
				GetComponent<AudioSource>().Stop();
				return;
			}
		}
		// Each branch fires only when the type actually changes, so a continuing contact queues
		// its loop once rather than every physics step.
		if (IsGameObjectIn(other.gameObject, m_LoopWoodMeshes) && m_CurSoundType != Track.BallSoundType.LOOP_WOOD)
		{
			m_CurSoundType = Track.BallSoundType.LOOP_WOOD;
			doCollision = true;
		}
		else if( IsGameObjectIn(other.gameObject, m_LoopMetalMeshes) && m_CurSoundType != Track.BallSoundType.LOOP_PLASTIC)
		{
			float sndSwitchOffset = 0.01f;
			// The metal loop starts only when the ball is more than 0.01 beyond 7.040263 from the
			// world origin.
			if (transform.position.magnitude - 7.040263f > sndSwitchOffset)
			{
				m_CurSoundType = Track.BallSoundType.LOOP_PLASTIC;
				doCollision = true;
			}
		}
		
		if( doCollision )
		{
			// Unlike OnTriggerEnter, queuing a loop leaves m_PrevStrikeTime untouched.
			m_CurrSoundCollision = new SoundCollisionItem()
			{
				Frame = Time.renderedFrameCount,
				Other = other.gameObject,
				SoundType = m_CurSoundType
			};
		}
	}
	
	// is ball moving?
	public bool IsMoving()
	{
		return !GetComponent<Rigidbody>().isKinematic;
	}
	
	// restart ball at start point
	public void Restart( PhysicsRoulette _Roulette, Track _Track )
	{
		m_Replaying = false;
		GetComponent<Collider>().enabled = true;
		m_Track = _Track;
		m_Roulette = _Roulette;
		// With m_PrevTime at 0, the Sample(0) call below skips the speed step, since its time
		// equals m_PrevTime.
		m_PrevPos = Vector3.zero;
		m_PrevTime = 0.0f;
		
		m_Integral.Clear();
		
		// move ball to start point
		transform.position = m_StartPoint;
		transform.rotation = m_StartRot;
		
		// restore control
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().detectCollisions = true;
		
		// stop any current movement
		GetComponent<Rigidbody>().velocity = Vector3.zero;

		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		
		// add forvard thr
		GetComponent<Rigidbody>().AddForce(m_StartForce - m_DispForce + 2.0f * Vector3.Scale(m_DispForce, UnityEngine.Random.insideUnitSphere), ForceMode.VelocityChange);

		m_WheelSoundDelay = true;
		GetComponent<AudioSource>().volume = 1.0f;
		// Records the first key at time 0.
		Sample(0);
	}
	
	// stop ball
	public void Stop()
	{
		m_Track = null;
		
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().detectCollisions = false;
		if (m_Roulette != null)
		{
			// Saving the position in wheel space lets Sample keep the stopped ball riding on the
			// turning wheel.
			m_PrevPos = m_Roulette.m_Wheel.transform.InverseTransformPoint( transform.position );
		}
	}
	
	public void Sample(float _Time)
	{
		if (m_Track != null)
		{
			// m_PrevSound comes from the previous call, so the delay ends one sample after the
			// wood loop clip is assigned.
			if (m_WheelSoundDelay && m_PrevSound == Track.BallSoundType.LOOP_WOOD)
			{
				m_WheelSoundDelay = false;
			}
			float curVolume = m_WheelSoundDelay ? 1 : GetComponent<AudioSource>().volume;
			Track.BallSoundType curType = m_CurSoundType;
			// A pending strike appears in exactly one key; later keys fall back to the current
			// state.
			if (m_LastStrike != null)
			{
				curType = m_LastStrike.Type;
				curVolume = m_LastStrike.Volume;
				m_LastStrike = null;
			}
			// Strikes stop this source and play through PlayClipAtPoint, so the key after a
			// strike's key is IDLE unless another sound has started.
			if (m_SoundTimeStamp != m_LastTrackedSoundTimeStamp ||
				GetComponent<AudioSource>().isPlaying)
			{
				m_LastTrackedSoundTimeStamp = m_SoundTimeStamp;
			}
			else
			{
				curType = Track.BallSoundType.IDLE;
			}
			m_Track.BallKeys.Add(new Track.BallAnimKey(_Time, transform.position, transform.rotation, curType, curVolume));
		}
		// Derived from the assigned clip, not from m_CurSoundType.
		m_PrevSound = GetCurSoundType();
		// Equal times are skipped, which keeps the division below from dividing by zero.
		if (m_Roulette != null && _Time != m_PrevTime)
		{
			if (!GetComponent<Rigidbody>().isKinematic)
			{
				Vector3 pos = m_Roulette.m_Wheel.transform.InverseTransformPoint( transform.position );
				
				// Speed in wheel space: moving 0.02 over a 0.1 step adds 0.2. Once Average falls
				// below 0.005, ComputeResult is called on every sample while the ball stays
				// non-kinematic and slow.
				m_Integral.Add((pos - m_PrevPos).magnitude / (_Time - m_PrevTime));
				
				m_PrevPos = pos;
				m_PrevTime = _Time;
				
				if (m_Integral.Average < 0.005f)
				{
					m_Roulette.ComputeResult();
				}
			}
			else
			{
				// A kinematic ball is pinned to the wheel-space point saved by Stop.
				transform.position = m_Roulette.m_Wheel.transform.TransformPoint(m_PrevPos);
			}
		}
	}
	public void Replay(Track _Track)
	{
		// Stop also clears m_Track, so nothing is recorded during replay.
		Stop();
		GetComponent<Collider>().enabled = false;
		m_Replaying = true;
		m_ReplayingTrack = _Track;
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().detectCollisions = false;
		m_ReplayingTimer = 0.0f;
		transform.position = m_StartPoint;
		transform.rotation = m_StartRot;

	}

	public void SampleKey( Track _Track, int _Key)
	{
		Stop();	
		GetComponent<Collider>().enabled = false;
		m_Replaying = false;
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().detectCollisions = false;
		// The start pose is overwritten at once by the origin reset, leaving the ball at the key's
		// Position and Rotation.
		transform.position = m_StartPoint;
		transform.rotation = m_StartRot;
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		// _Key must be a valid index into BallKeys.
		var pos = _Track.BallKeys[_Key].Position;
		transform.Translate(pos);
		transform.rotation = _Track.BallKeys[_Key].Rotation;
	}
	// play previously stored collision
	void SwitchSound(Track.BallSoundType _Type)
	{
		const float startVolume = 0.0f;
		const float strikeVelocity = 55.0f;
		// Sample compares this stamp to tell that a new sound began.
		m_SoundTimeStamp = Time.time;
		switch( _Type)
		{
		case Track.BallSoundType.NONE:
			GetComponent<AudioSource>().clip = null;
			GetComponent<AudioSource>().volume = 0.0f;
			GetComponent<AudioSource>().Stop();
			break;
		case Track.BallSoundType.METAL_STRIKE:
			GetComponent<AudioSource>().clip = GetClip(m_BallMetalStrike);
			GetComponent<AudioSource>().loop = false;
			// startVolume is 0, so volume is min(55, impact)/55: impact 11 gives 0.2, and anything
			// from 55 up gives 1.
			GetComponent<AudioSource>().volume = startVolume + (1 - startVolume) * Mathf.Min( strikeVelocity, m_ImpactForce.magnitude) / strikeVelocity;
			// Quiet metal strikes are halved again: impact 2 gives 0.036, then 0.018.
			if (GetComponent<AudioSource>().volume < 0.05f)
				GetComponent<AudioSource>().volume *= 0.5f;
			// The clip plays as a one-shot at the world origin while this source stays stopped.
			GetComponent<AudioSource>().Stop();
			AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, Vector3.zero, GetComponent<AudioSource>().volume);
			m_LastStrike = new StrikeItem()
			{
				Type = _Type,
				Volume = GetComponent<AudioSource>().volume
			};
			break;
		case Track.BallSoundType.WOOD_STRIKE:
			GetComponent<AudioSource>().clip = GetClip(m_BallWoodStrike);
			GetComponent<AudioSource>().loop = false;
			GetComponent<AudioSource>().volume = startVolume + (1 - startVolume) * Mathf.Min( strikeVelocity, m_ImpactForce.magnitude) / strikeVelocity;
			GetComponent<AudioSource>().Stop();
			AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, Vector3.zero, GetComponent<AudioSource>().volume);
			m_LastStrike = new StrikeItem()
			{
				Type = _Type,
				Volume = GetComponent<AudioSource>().volume
			};
			break;
		case Track.BallSoundType.FINAL_STRIKE:
			GetComponent<AudioSource>().clip = GetClip(m_BallFinalStrike);
			GetComponent<AudioSource>().loop = false;
			GetComponent<AudioSource>().volume = startVolume + (1 - startVolume) * Mathf.Min( strikeVelocity, m_ImpactForce.magnitude) / strikeVelocity;
			GetComponent<AudioSource>().Stop();
			AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, Vector3.zero, GetComponent<AudioSource>().volume);
			m_LastStrike = new StrikeItem()
			{
				Type = _Type,
				Volume = GetComponent<AudioSource>().volume
			};
			break;
		case Track.BallSoundType.LOOP_WOOD:
			GetComponent<AudioSource>().clip = GetClip(m_BallLoopWood);
			GetComponent<AudioSource>().loop = true;
			// Loops play on this source, so FixedUpdate keeps their volume in step with speed.
			CalcLoopVolume();
			GetComponent<AudioSource>().Play();
			break;
		case Track.BallSoundType.LOOP_PLASTIC:
			GetComponent<AudioSource>().clip = GetClip(m_BallLoopMetal);
			GetComponent<AudioSource>().loop = true;
			CalcLoopVolume();
			GetComponent<AudioSource>().Play();
			break;
		case Track.BallSoundType.DOT:
			GetComponent<AudioSource>().clip = GetClip(m_BallStrikeDot);
			// Dot hits use full volume whatever the impact.
			GetComponent<AudioSource>().volume = 1.0f;
			GetComponent<AudioSource>().Stop();
			AudioSource.PlayClipAtPoint(GetComponent<AudioSource>().clip, Vector3.zero, GetComponent<AudioSource>().volume);
			m_LastStrike = new StrikeItem()
			{
				Type = _Type,
				Volume = GetComponent<AudioSource>().volume
			};
			break;
		}		
	}
	bool IsClip(AudioClip _Clip, AudioClip[] _Arr)
	{
		foreach (AudioClip audioClip in _Arr)
		{
			if (audioClip == _Clip)
				return true;
		}
		return false;
	}
	/// <summary>
	/// Cap on relative speed used by CalcLoopVolume.
	/// </summary>
	const float kParamateVelocity = 11.0f;

	void CalcLoopVolume()
	{
		float startVolume = 0.0f;
		// With startVolume 0 and a divisor of 1, volume equals relative speed capped at 11: a
		// speed of 0.4 gives 0.4.
		GetComponent<AudioSource>().volume = startVolume + (1 - startVolume) * Mathf.Min(kParamateVelocity, m_RelativeVelocity.magnitude) / 1.0f;
	}

	Track.BallSoundType GetCurSoundType()
	{
		// Arrays are checked in this order, so a clip listed in several arrays maps to the first
		// match. LOOP_OUT is reported only here.
		if (IsClip(GetComponent<AudioSource>().clip, m_BallMetalStrike))
			return Track.BallSoundType.METAL_STRIKE;
		if (IsClip(GetComponent<AudioSource>().clip, m_BallWoodStrike))
			return Track.BallSoundType.WOOD_STRIKE;
		if (IsClip(GetComponent<AudioSource>().clip, m_BallFinalStrike))
			return Track.BallSoundType.FINAL_STRIKE;
		if (IsClip(GetComponent<AudioSource>().clip, m_BallStrikeDot))
			return Track.BallSoundType.DOT;
		if (IsClip(GetComponent<AudioSource>().clip, m_BallLoopWood))
			return Track.BallSoundType.LOOP_WOOD;
		if (IsClip(GetComponent<AudioSource>().clip, m_BallLoopMetal))
			return Track.BallSoundType.LOOP_PLASTIC;
		if (IsClip(GetComponent<AudioSource>().clip, m_BallLoopOut))
			return Track.BallSoundType.LOOP_OUT;
		return Track.BallSoundType.NONE;
	}
	AudioClip GetClip( AudioClip[] _Clips )
	{
		// Integer Random.Range excludes the upper bound, so every index can be picked; an empty
		// array yields index 0 and the access throws.
		return _Clips[ UnityEngine.Random.Range(0, _Clips.Length) ];	
	}
	
	bool IsGameObjectIn( GameObject _Target, GameObject[] _Arr )
	{
		// Linear search by equality; an empty array returns false.
		foreach( GameObject go in _Arr )
		{
			if( _Target == go )
				return true;
		}
		return false;
	}
}
#endregion
