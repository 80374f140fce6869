using UnityEngine;

/// <summary>
/// The sounds of a roulette table. Besides the table's effects it holds the dealer's voice lines:
/// each dealer message key (the one GUIDealerMessage shows) has a voice sound of the same name
/// with the "Voice_" prefix; a new line cuts off the one still playing.
/// </summary>
public class RouletteSoundStore : SoundStore
{
	#region Constants

	/// <summary>The prefix of the dealer's voice sounds.</summary>
	public const string VOICE_PREFIX = "Voice_";

	#endregion

	#region Fields

	private string m_CurrentVoice;

	#endregion

	#region Methods

	/// <summary>
	/// Plays the dealer's voice line of a message key; the line still playing stops first.
	/// </summary>
	public void PlayVoice(string _Message)
	{
		if (string.IsNullOrEmpty(_Message))
			return;

		if (!string.IsNullOrEmpty(m_CurrentVoice))
			StopSfx(m_CurrentVoice);

		m_CurrentVoice = VOICE_PREFIX + _Message;
		PlaySfx2D(m_CurrentVoice, -1f, true);
	}

	/// <summary>Stops the dealer's voice line if one plays.</summary>
	public void StopVoice()
	{
		if (!string.IsNullOrEmpty(m_CurrentVoice))
			StopSfx(m_CurrentVoice);
		m_CurrentVoice = null;
	}

	#endregion
}
