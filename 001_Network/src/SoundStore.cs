using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sounds of one game place (a table, the lottery, the marathon): a named list of clips, each
/// played on its own 2D audio source at the player's effect volume. Sounds the store does not hold
/// are looked up once in Resources/Sounds; a sound that no one holds is skipped.
/// </summary>
public class SoundStore : MonoBehaviour
{
	#region Constants

	/// <summary>Where sounds missing from the store's list are looked up.</summary>
	public const string SFX_RESOURCES_PATH = "Sounds/";

	#endregion

	#region Fields

	[SerializeField]
	private List<SfxAsset> m_Assets = new List<SfxAsset>();

	private readonly Dictionary<string, SfxAsset> m_ByName = new Dictionary<string, SfxAsset>();
	private readonly Dictionary<string, AudioSource> m_Sources = new Dictionary<string, AudioSource>();
	private bool m_Initialized;

	#endregion

	#region Properties

	/// <summary>The sounds of the store.</summary>
	public List<SfxAsset> Assets { get { return m_Assets; } }

	/// <summary>The name of the sound played last (for logs and tests).</summary>
	public string LastPlayed { get; private set; }

	#endregion

	#region Methods

	/// <summary>Indexes the store's sounds and gives each one its audio source.</summary>
	public void Initialize()
	{
		m_ByName.Clear();
		foreach (SfxAsset asset in m_Assets)
		{
			if (asset != null && !string.IsNullOrEmpty(asset.Name))
				m_ByName[asset.Name] = asset;
		}
		m_Initialized = true;
	}

	/// <summary>Adds a sound to the store (or replaces the one with that name).</summary>
	public void AddSfx(SfxAsset _Asset)
	{
		if (_Asset == null || string.IsNullOrEmpty(_Asset.Name))
			return;
		m_Assets.RemoveAll(a => a != null && a.Name == _Asset.Name);
		m_Assets.Add(_Asset);
		m_ByName[_Asset.Name] = _Asset;
	}

	/// <summary>
	/// Plays the named sound. A volume below 0 plays it at its own volume; the effect volume of the
	/// player's settings scales it either way. With _Restart a sound still playing starts again,
	/// otherwise it keeps playing and the call is skipped.
	/// </summary>
	public void PlaySfx2D(string _Name, float _Volume = -1f, bool _Restart = false)
	{
		if (string.IsNullOrEmpty(_Name))
			return;
		if (!m_Initialized)
			Initialize();

		SfxAsset asset = GetAsset(_Name);
		if (asset == null || asset.Clip == null)
			return;

		AudioSource source = GetSource(asset);
		if (source.isPlaying && !_Restart)
			return;

		float effect = SoundManager.instance != null ? SoundManager.instance.EffectVol : 1f;
		source.volume = (_Volume < 0f ? asset.Volume : _Volume) * effect;
		source.Stop();
		source.Play();
		LastPlayed = _Name;
	}

	/// <summary>Stops the named sound if it plays.</summary>
	public void StopSfx(string _Name)
	{
		AudioSource source;
		if (!string.IsNullOrEmpty(_Name) && m_Sources.TryGetValue(_Name, out source) && source != null)
			source.Stop();
	}

	/// <summary>Stops every sound of the store.</summary>
	public void StopAll()
	{
		foreach (AudioSource source in m_Sources.Values)
		{
			if (source != null)
				source.Stop();
		}
	}

	/// <summary>Sets up the source of a sound; stores with 3D sound change its fall-off.</summary>
	protected virtual void SettingSource(AudioSource _Source, SfxAsset _Asset)
	{
		_Source.clip = _Asset.Clip;
		_Source.loop = _Asset.Loop;
		_Source.volume = _Asset.Volume;
		_Source.rolloffMode = AudioRolloffMode.Linear;
	}

	private SfxAsset GetAsset(string _Name)
	{
		SfxAsset asset;
		if (m_ByName.TryGetValue(_Name, out asset))
			return asset;

		// Looked up once: a miss is remembered as an asset without a clip.
		AudioClip clip = Resources.Load(SFX_RESOURCES_PATH + _Name) as AudioClip;
		asset = new SfxAsset(_Name, clip);
		m_ByName[_Name] = asset;
		return asset;
	}

	private AudioSource GetSource(SfxAsset _Asset)
	{
		AudioSource source;
		if (!m_Sources.TryGetValue(_Asset.Name, out source) || source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			SettingSource(source, _Asset);
			m_Sources[_Asset.Name] = source;
		}
		return source;
	}

	#endregion
}
