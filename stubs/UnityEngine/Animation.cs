// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): legacy animation clips, states and the Animation component.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum WrapMode {
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8,
	}

	public enum PlayMode {
		StopSameLayer = 0,
		StopAll = 4,
	}

	/// <summary>Holds the curves set on it. SampleAnimation applies the Transform curves (m_LocalPosition, m_LocalScale,
	/// m_LocalRotation, localEulerAngles(Raw) .x/.y/.z/.w) to the object; curves of other components are kept and not applied.</summary>
	public class AnimationClip : Object {
		class Binding {
			public string path;
			public Type type;
			public string property;
			public AnimationCurve curve;
		}

		readonly List<Binding> m_Bindings = new List<Binding>();

		public bool legacy { get; set; }

		/// <summary>The time of the last key of all curves.</summary>
		public float length {
			get {
				float len = 0f;
				foreach (Binding b in m_Bindings) {
					if (b.curve.length > 0) len = Math.Max(len, b.curve[b.curve.length - 1].time);
				}
				return len;
			}
		}

		/// <summary>Binds the curve to a property of the component of that type on the child at relativePath
		/// (empty for the object itself); a null curve removes the binding.</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) {
			m_Bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
			if (curve != null) m_Bindings.Add(new Binding { path = relativePath ?? string.Empty, type = type, property = propertyName, curve = curve });
		}

		public void SampleAnimation(GameObject go, float time) {
			if (go == null) return;
			foreach (Binding b in m_Bindings) {
				if (b.type != typeof(Transform)) continue;
				Transform t = b.path.Length == 0 ? go.transform : go.transform.Find(b.path);
				if (t == null) continue;
				int dot = b.property.LastIndexOf('.');
				if (dot < 0) continue;
				string prop = b.property.Substring(0, dot), axis = b.property.Substring(dot + 1);
				float v = b.curve.Evaluate(time);
				switch (prop) {
					case "m_LocalPosition": t.localPosition = Set(t.localPosition, axis, v); break;
					case "m_LocalScale": t.localScale = Set(t.localScale, axis, v); break;
					case "localEulerAngles":
					case "localEulerAnglesRaw":
					case "localEulerAnglesBaked": t.localEulerAngles = Set(t.localEulerAngles, axis, v); break;
					case "m_LocalRotation": {
						Quaternion q = t.localRotation;
						if (axis == "x") q.x = v; else if (axis == "y") q.y = v; else if (axis == "z") q.z = v; else if (axis == "w") q.w = v;
						t.localRotation = q;
						break;
					}
				}
			}
		}

		static Vector3 Set(Vector3 v, string axis, float value) {
			if (axis == "x") v.x = value; else if (axis == "y") v.y = value; else if (axis == "z") v.z = value;
			return v;
		}
	}

	/// <summary>A clip's playing state in an Animation component; nothing advances its time on its own.</summary>
	public class AnimationState {
		internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }

		public string name { get; private set; }
		internal AnimationClip clip { get; private set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	/// <summary>Holds named clips (added with AddClip) and their states. Play marks the component playing until Stop;
	/// time is not advanced, the scripts sample clips themselves. Instantiate copies the clips, not the states.</summary>
	public class Animation : Behaviour {
		class Runtime {
			public readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
			public AnimationState playing;
		}

		string[] m_Names = new string[0];
		AnimationClip[] m_Clips = new AnimationClip[0];
		readonly Runtime m_Run = new Runtime();

		/// <summary>The default clip, played by Play().</summary>
		public AnimationClip clip { get; set; }

		public bool isPlaying { get { return m_Run.playing != null; } }

		/// <summary>The state of the clip of that name, or null.</summary>
		public AnimationState this[string name] {
			get {
				int i = name == null ? -1 : Array.IndexOf(m_Names, name);
				if (i < 0) return null;
				AnimationState s;
				if (!m_Run.states.TryGetValue(name, out s) || s.clip != m_Clips[i]) {
					s = new AnimationState(name, m_Clips[i]);
					m_Run.states[name] = s;
				}
				return s;
			}
		}

		/// <summary>Adds the clip under that name, replacing a clip of the same name.</summary>
		public void AddClip(AnimationClip clip, string newName) {
			int i = Array.IndexOf(m_Names, newName);
			if (i < 0) {
				i = m_Names.Length;
				Array.Resize(ref m_Names, i + 1);
				Array.Resize(ref m_Clips, i + 1);
				m_Names[i] = newName;
			}
			m_Clips[i] = clip;
			if (this.clip == null) this.clip = clip;
		}

		public AnimationClip GetClip(string name) {
			int i = name == null ? -1 : Array.IndexOf(m_Names, name);
			return i < 0 ? null : m_Clips[i];
		}

		/// <summary>Plays the default clip; false when there is none.</summary>
		public bool Play() {
			if (clip == null) return false;
			int i = Array.IndexOf(m_Clips, clip);
			if (i < 0) {
				AddClip(clip, clip.name);
				i = Array.IndexOf(m_Names, clip.name);
			}
			return Play(m_Names[i]);
		}

		/// <summary>Plays the named clip from its state's time (as Unity, no rewind); false when there is no clip of that name.</summary>
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer) {
			AnimationState s = this[animation];
			if (s == null) return false;
			if (m_Run.playing != null && m_Run.playing != s) m_Run.playing.time = 0f;
			m_Run.playing = s;
			return true;
		}

		/// <summary>Stops and rewinds.</summary>
		public void Stop() {
			if (m_Run.playing != null) m_Run.playing.time = 0f;
			m_Run.playing = null;
		}
	}
}
