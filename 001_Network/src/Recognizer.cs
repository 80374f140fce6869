using System;
using UnityEngine;

/// <summary>
/// One voice input of the chat field (SpeechManager.Begin): it records until the player stops it
/// or MaxTime runs out (RecTime is that deadline in Time.time), then the device turns the speech
/// into text and hands it to the callback. Remove cancels it at any point; the callback is not
/// called then.
/// </summary>
public class Recognizer
{
	#region Nested types

	/// <summary>Where the input is. Procissing: the recording is being turned into text.</summary>
	public enum State
	{
		Recording,
		Procissing,
		Done,
		Removed,
	}

	#endregion

	#region Fields

	private State m_Status;
	private Action<string> m_OnResult;
	private Func<string> m_Recognize;

	#endregion

	#region Properties

	/// <summary>
	/// Where the input is. A recording past its deadline stops here, so the state is right
	/// whenever it is read.
	/// </summary>
	public State Status
	{
		get
		{
			if (m_Status == State.Recording && Time.time >= RecTime)
			{
				Stop();
			}
			return m_Status;
		}
	}

	/// <summary>The Time.time at which the recording stops by itself.</summary>
	public float RecTime { get; private set; }

	/// <summary>The longest recording, in seconds.</summary>
	public float MaxTime { get; private set; }

	#endregion

	#region Constructors

	/// <summary>
	/// Starts recording now for at most _MaxTime seconds. _Recognize is the device's recognition
	/// of what was recorded (null or empty: nothing understood); _OnResult gets its text.
	/// </summary>
	public Recognizer(float _MaxTime, Func<string> _Recognize, Action<string> _OnResult)
	{
		MaxTime = Mathf.Max(0f, _MaxTime);
		RecTime = Time.time + MaxTime;
		m_Recognize = _Recognize;
		m_OnResult = _OnResult;
		m_Status = State.Recording;
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Ends the recording and turns it into text; the callback gets the text (empty when nothing
	/// was understood). Only a recording input can be stopped.
	/// </summary>
	public void Stop()
	{
		if (m_Status != State.Recording)
		{
			return;
		}

		m_Status = State.Procissing;

		string result = null;
		try
		{
			result = m_Recognize != null ? m_Recognize() : null;
		}
		catch (Exception e)
		{
			Print.LogException(e);
		}

		// Removed while the device was busy: the result is dropped.
		if (m_Status != State.Procissing)
		{
			return;
		}

		m_Status = State.Done;
		SpeechManager.Forget(this);
		Action<string> onResult = m_OnResult;
		m_OnResult = null;
		if (onResult != null)
		{
			onResult(result ?? string.Empty);
		}
	}

	/// <summary>
	/// Cancels the input: recording stops and no text is handed over.
	/// </summary>
	public void Remove()
	{
		m_Status = State.Removed;
		m_OnResult = null;
		m_Recognize = null;
		SpeechManager.Forget(this);
	}

	#endregion
}
