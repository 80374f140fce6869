using System;
using System.Collections.Generic;

/// <summary>
/// Voice input (the microphone of the chat field and the settings switch). Speech recognition is a
/// device service; this build's device has none, so IsAvailable is false, the switch and the
/// microphone stay hidden, and Begin starts nothing.
/// </summary>
public class SpeechManager
{
	#region Constants

	/// <summary>The longest recording of one input, in seconds.</summary>
	public const float MAX_RECORD_TIME = 10f;

	#endregion

	#region Fields

	private static SpeechManager m_Instance;

	private readonly List<Recognizer> m_Active = new List<Recognizer>();

	#endregion

	#region Properties

	public static SpeechManager instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new SpeechManager();
			}
			return m_Instance;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Whether the device can turn speech into text. The device stand-in has no recognizer.
	/// </summary>
	public bool IsAvailable()
	{
		return DeviceHasRecognizer;
	}

	/// <summary>
	/// Starts a voice input whose text goes to _OnResult. Null when the device cannot recognize
	/// speech.
	/// </summary>
	public Recognizer Begin(Action<string> _OnResult)
	{
		if (!IsAvailable())
		{
			Print.LogWarning("Speech recognition is not available on this device");
			return null;
		}

		// Only one input records at a time: a new one cancels the others.
		foreach (Recognizer active in m_Active.ToArray())
		{
			active.Remove();
		}

		Recognizer recognizer = new Recognizer(MAX_RECORD_TIME, RecognizeOnDevice, _OnResult);
		m_Active.Add(recognizer);
		return recognizer;
	}

	/// <summary>
	/// Called by a removed recognizer so the manager lets it go.
	/// </summary>
	public static void Forget(Recognizer _Recognizer)
	{
		if (m_Instance != null)
		{
			m_Instance.m_Active.Remove(_Recognizer);
		}
	}

	#endregion

	#region Device

	/// <summary>The device stand-in has no speech recognizer.</summary>
	private static bool DeviceHasRecognizer
	{
		get { return false; }
	}

	/// <summary>
	/// The device's text for what was recorded; the stand-in understands nothing.
	/// </summary>
	private static string RecognizeOnDevice()
	{
		return string.Empty;
	}

	#endregion
}
