// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): sound placeholders hold their settings and play nothing.
namespace UnityEngine {
	public enum AudioRolloffMode {
		Logarithmic = 0,
		Linear = 1,
		Custom = 2,
	}

	public enum AudioSourceCurveType {
		CustomRolloff = 0,
		SpatialBlend = 1,
		ReverbZoneMix = 2,
		Spread = 3,
	}

	/// <summary>No sound data: the length is 0 seconds.</summary>
	public class AudioClip : Object {
		public float length { get { return 0f; } }
	}

	/// <summary>Plays nothing: Play with a clip makes isPlaying true until Stop.</summary>
	public class AudioSource : Behaviour {
		float m_Volume = 1f;
		AnimationCurve[] m_Curves = new AnimationCurve[4];

		public AudioClip clip { get; set; }
		/// <summary>Kept within [0, 1], as in Unity.</summary>
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public AudioRolloffMode rolloffMode { get; set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }

		public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { m_Curves[(int)type] = curve; }

		/// <summary>Unity plays the clip once from a temporary object; here nothing is played.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour {
	}

	public class AudioLowPassFilter : Behaviour {
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
