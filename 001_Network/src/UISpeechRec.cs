using UnityEngine;

/// <summary>
/// The voice input panel of a table (the microphone button of the control bar): it would listen
/// and send the recognized phrase as a chat message or a game command. Speech recognition is a
/// device service that this build does not have (SpeechManager is never available), so the panel
/// only says so next to the button and closes itself after a few seconds or on a tap.
/// </summary>
public class UISpeechRec : UINode
{
	#region Constants

	private const float WIDTH = 320f;
	private const float HEIGHT = 90f;
	private const float LIFE_TIME = 3f;

	#endregion

	#region Fields

	private Table m_Table;
	private float m_CloseTime;

	#endregion

	#region Properties

	/// <summary>The table the panel belongs to.</summary>
	public Table Table { get { return m_Table; } }

	/// <summary>True when the device can recognize speech (never in this build).</summary>
	public static bool IsAvailable
	{
		get { return false; }
	}

	#endregion

	#region Create

	/// <summary>
	/// Opens the panel under _Root with its bottom right corner at _Point (the button's corner).
	/// </summary>
	public static UISpeechRec Instantiate(UINode _Root, Vector2 _Point, Table _Table)
	{
		UISpeechRec panel = UITools.CreateObject<UISpeechRec>(_Root, "speech_rec");
		panel.Create(_Point, _Table);
		return panel;
	}

	private void Create(Vector2 _Point, Table _Table)
	{
		m_Table = _Table;
		float x = Mathf.Max(0f, _Point.x - WIDTH);
		float y = Mathf.Max(0f, _Point.y - HEIGHT);
		base.Create(new Rect(x, y, WIDTH, HEIGHT));

		UIImage.Create(this, "background", new Rect(0f, 0f, WIDTH, HEIGHT), UIRender.GetStyle("speech_rec_background"));
		string text = IsAvailable
			? Language.Get("SPEECH_REC_LISTENING", false, "Listening...")
			: Language.Get("SPEECH_REC_UNAVAILABLE", false, "Voice input is not available on this device");
		UIButton.Create(this, "message", new Rect(0f, 0f, WIDTH, HEIGHT), text, UIRender.GetStyle("speech_rec_label"), () => Remove(-1f));

		m_CloseTime = Time.time + LIFE_TIME;
	}

	#endregion

	#region Update

	protected override void DoUpdate()
	{
		base.DoUpdate();
		if (Time.time >= m_CloseTime && !Destroying)
		{
			Remove(-1f);
		}
	}

	#endregion
}
