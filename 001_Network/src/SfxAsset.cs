using System;
using UnityEngine;

/// <summary>
/// One sound of a SoundStore: the name the code plays it by, the clip (set on the prefab or loaded
/// from Resources/Sounds/{Name}), its volume and whether it loops.
/// </summary>
[Serializable]
public class SfxAsset
{
	/// <summary>The name the code plays the sound by.</summary>
	public string Name;

	/// <summary>The clip; null until loaded.</summary>
	public AudioClip Clip;

	/// <summary>The volume of the sound before the effect volume is applied.</summary>
	public float Volume = 1f;

	/// <summary>The sound loops until stopped.</summary>
	public bool Loop;

	public SfxAsset()
	{
	}

	public SfxAsset(string _Name, AudioClip _Clip)
	{
		Name = _Name;
		Clip = _Clip;
	}
}
