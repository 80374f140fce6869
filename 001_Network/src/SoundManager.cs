using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the interface sounds and the dealer's voice samples, which lie in Resources/Sounds and
/// Resources/Voices under their names. The effect and voice volumes (0..1) are the player's
/// settings and are kept in the prefs; the table scripts scale their own sources by EffectVol.
/// </summary>
public class SoundManager : MonoBehaviour
{
	#region Constants
	private const string EFFECT_VOLUME_KEY = "SoundEffectVolume";
	private const string VOICE_VOLUME_KEY = "SoundVoiceVolume";
	private const string SFX_PATH = "Sounds/";
	private const string VOICE_PATH = "Voices/";
	#endregion

	#region Properties
	public static SoundManager instance { get; private set; }

	public float EffectVol
	{
		get { return m_EffectVol; }
		set
		{
			m_EffectVol = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(EFFECT_VOLUME_KEY, m_EffectVol);
		}
	}

	public float VoiceVol
	{
		get { return m_VoiceVol; }
		set
		{
			m_VoiceVol = Mathf.Clamp01(value);
			PlayerPrefs.SetFloat(VOICE_VOLUME_KEY, m_VoiceVol);
			if (m_VoiceSource != null)
				m_VoiceSource.volume = m_VoiceVol;
		}
	}
	#endregion

	#region Fields
	private float m_EffectVol = 1f;
	private float m_VoiceVol = 1f;
	private List<AudioSource> m_SfxSources = new List<AudioSource>();
	private AudioSource m_VoiceSource;
	private Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();
	#endregion

	static SoundManager()
	{
		PluginUtility.CreateSinglton<SoundManager>();
	}

	private void Awake()
	{
		instance = this;
		m_EffectVol = Mathf.Clamp01(PlayerPrefs.GetFloat(EFFECT_VOLUME_KEY, 1f));
		m_VoiceVol = Mathf.Clamp01(PlayerPrefs.GetFloat(VOICE_VOLUME_KEY, 1f));
	}

	#region Public methods
	/// <summary>
	/// Plays an interface sound; _Volume below 0 plays it at the effect volume, otherwise at
	/// _Volume scaled by it. A sound the resources do not hold is logged and skipped.
	/// </summary>
	public void PlaySfx2D(string _Name, float _Volume = -1f)
	{
		AudioClip clip = GetClip(SFX_PATH + _Name);
		if (clip == null)
			return;
		AudioSource source = FreeSfxSource();
		source.clip = clip;
		source.volume = _Volume < 0f ? m_EffectVol : _Volume * m_EffectVol;
		source.Play();
	}

	/// <summary>
	/// Plays a voice sample at the voice volume, stopping the one playing.
	/// </summary>
	public void PlayVoiceByName(string _Name)
	{
		AudioClip clip = GetClip(VOICE_PATH + _Name);
		if (clip == null)
			return;
		if (m_VoiceSource == null)
			m_VoiceSource = gameObject.AddComponent<AudioSource>();
		m_VoiceSource.Stop();
		m_VoiceSource.clip = clip;
		m_VoiceSource.volume = m_VoiceVol;
		m_VoiceSource.Play();
	}
	#endregion

	#region Private methods
	private AudioClip GetClip(string _Path)
	{
		AudioClip clip;
		if (!m_Clips.TryGetValue(_Path, out clip))
		{
			clip = Resources.Load<AudioClip>(_Path);
			if (clip == null)
				Print.LogWarning("[SoundManager] No sound " + _Path);
			m_Clips[_Path] = clip;
		}
		return clip;
	}

	private AudioSource FreeSfxSource()
	{
		foreach (AudioSource source in m_SfxSources)
		{
			if (source != null && !source.isPlaying)
				return source;
		}
		AudioSource added = gameObject.AddComponent<AudioSource>();
		m_SfxSources.Add(added);
		return added;
	}
	#endregion
}
