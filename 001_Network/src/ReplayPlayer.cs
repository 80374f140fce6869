using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a recorded hand back on a replay table: the recorded events are raised again, in order,
/// at the times they came (long pauses are shortened). The player is also the replay table's
/// clock: its time runs only while playing, so the table's animations pause with it.
/// </summary>
public class ReplayPlayer : MonoBehaviour, ITimeProvider
{
	#region Constants

	/// <summary>The longest pause kept between two events, in seconds.</summary>
	public const float MAX_GAP = 2.5f;

	/// <summary>The pause before the first event.</summary>
	public const float LEAD_IN = 0.5f;

	#endregion

	#region Fields

	private Replay m_Replay;
	private bool m_Playing;
	private bool m_Finished;
	private float m_Time;
	private float m_DeltaTime;
	private float m_NextEventTime;
	private float m_LastRecordedTime;
	private int m_NextEvent;

	#endregion

	#region Events

	/// <summary>Raised with true when playing starts and false when it pauses or ends.</summary>
	public event Action<bool> OnPlaying;

	#endregion

	#region Properties

	/// <summary>The hand played.</summary>
	public Replay Replay { get { return m_Replay; } }

	/// <summary>The hand is playing.</summary>
	public bool Playing { get { return m_Playing; } }

	/// <summary>The hand was played to its end (the replay table says so once the winners were shown).</summary>
	public bool Finished
	{
		get { return m_Finished; }
		set
		{
			m_Finished = value;
			if (value)
				SetPlaying(false);
		}
	}

	/// <summary>Every recorded event has been raised.</summary>
	public bool AllEventsPlayed { get { return m_Replay == null || m_NextEvent >= m_Replay.Events.Count; } }

	/// <summary>Time passed in the last frame of the replay (0 while paused).</summary>
	public float deltaTime { get { return m_DeltaTime; } }

	/// <summary>The replay's own time (it stands still while paused).</summary>
	public float time { get { return m_Time; } }

	#endregion

	#region Creation

	/// <summary>Makes the player of that hand under the replay table.</summary>
	public static ReplayPlayer Create(PokerReplay _Table, string _ID, Replay _Replay)
	{
		GameObject playerObject = new GameObject(_ID);
		if (_Table.IsNotNULL())
			playerObject.transform.parent = _Table.transform;
		ReplayPlayer player = playerObject.AddComponent<ReplayPlayer>();
		player.m_Replay = _Replay;
		player.m_NextEventTime = LEAD_IN;
		return player;
	}

	#endregion

	#region Playing

	/// <summary>Plays (or goes on playing) the hand.</summary>
	public void Play()
	{
		if (m_Finished)
			return;
		SetPlaying(true);
	}

	/// <summary>Pauses the hand.</summary>
	public void Pause()
	{
		SetPlaying(false);
	}

	private void SetPlaying(bool _Playing)
	{
		if (m_Playing == _Playing)
			return;
		m_Playing = _Playing;
		if (OnPlaying != null)
			OnPlaying(_Playing);
	}

	private void Update()
	{
		m_DeltaTime = m_Playing ? Time.deltaTime : 0f;
		if (!m_Playing)
			return;

		m_Time += m_DeltaTime;

		while (m_Playing && m_Replay != null && m_NextEvent < m_Replay.Events.Count && m_Time >= m_NextEventTime)
		{
			Replay.RecordedEvent recorded = m_Replay.Events[m_NextEvent++];
			GameEventArgs args = recorded.Args.Clone();
			args.Replay = true;
			args.Id = recorded.Args.Id;
			try
			{
				args.Invoke();
			}
			catch (Exception e)
			{
				Print.LogError("Replay event failed: " + args.GetType().Name + ": " + e);
			}

			if (m_NextEvent < m_Replay.Events.Count)
			{
				float gap = m_Replay.Events[m_NextEvent].Time - recorded.Time;
				m_NextEventTime += Mathf.Clamp(gap, 0f, MAX_GAP);
			}
			m_LastRecordedTime = recorded.Time;
		}
	}

	#endregion

	#region ITimeProvider

	/// <summary>Waits for the next frame in which the replay plays.</summary>
	public IEnumerator WaitForNewFrame()
	{
		yield return null;
		while (!m_Playing && this != null)
			yield return null;
	}

	/// <summary>Waits until that much replay time has passed (paused time does not count).</summary>
	public IEnumerator WaitForSeconds(float _Duration)
	{
		float end = m_Time + _Duration;
		while (m_Time < end && this != null)
			yield return null;
	}

	#endregion
}
