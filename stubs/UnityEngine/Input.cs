// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Mouse and keys. The scripts read them; the host sets them through the HOST MEMBERS below (not Unity API). The
	/// state the host sets is taken at the start of each frame, so "down"/"up" hold for exactly one frame.
	/// </summary>
	public static class Input {
		static readonly object s_Lock = new object();
		static readonly HashSet<KeyCode> s_Requested = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();
		static Vector3 s_RequestedMouse;
		static Vector3 s_Mouse;

		// ---- read by the scripts ----

		/// <summary>The mouse position in pixels, origin at the bottom left.</summary>
		public static Vector3 mousePosition { get { return s_Mouse; } }

		/// <summary>Whether the mouse button (0 left, 1 right, 2 middle) is held this frame.</summary>
		public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }

		/// <summary>Whether the mouse button went down this frame.</summary>
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }

		/// <summary>Whether the mouse button went up this frame.</summary>
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

		/// <summary>Whether the key is held this frame.</summary>
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }

		/// <summary>Whether the key went down this frame.</summary>
		public static bool GetKeyDown(KeyCode key) { return s_Held.Contains(key) && !s_Previous.Contains(key); }

		/// <summary>Whether the key went up this frame.</summary>
		public static bool GetKeyUp(KeyCode key) { return !s_Held.Contains(key) && s_Previous.Contains(key); }

		static KeyCode MouseKey(int button) { return KeyCode.Mouse0 + button; }

		// ---- HOST MEMBERS (not Unity API) ----

		/// <summary>HOST: moves the mouse and holds (or releases) the left button from the next frame on.</summary>
		public static void SetMouse(Vector3 position, bool leftButtonDown) {
			lock (s_Lock) {
				s_RequestedMouse = position;
				SetRequested(KeyCode.Mouse0, leftButtonDown);
			}
		}

		/// <summary>HOST: holds (or releases) a mouse button (0 left, 1 right, 2 middle) from the next frame on.</summary>
		public static void SetMouseButton(int button, bool down) {
			lock (s_Lock) SetRequested(MouseKey(button), down);
		}

		/// <summary>HOST: holds (or releases) a key from the next frame on, until changed.</summary>
		public static void SetKey(KeyCode key, bool down) {
			lock (s_Lock) SetRequested(key, down);
		}

		/// <summary>HOST: presses a key for the next frame only: GetKeyDown and GetKey are true in that frame, GetKeyUp in the one after.</summary>
		public static void PressKey(KeyCode key) {
			lock (s_Lock) s_Pressed.Add(key);
		}

		static void SetRequested(KeyCode key, bool down) {
			if (down) s_Requested.Add(key);
			else s_Requested.Remove(key);
		}

		// ---- the player loop ----

		/// <summary>Takes the host's state for this frame.</summary>
		internal static void BeginFrame() {
			lock (s_Lock) {
				HashSet<KeyCode> previous = s_Previous;
				s_Previous = s_Held;
				previous.Clear();
				previous.UnionWith(s_Requested);
				previous.UnionWith(s_Pressed);
				s_Pressed.Clear();
				s_Held = previous;
				s_Mouse = s_RequestedMouse;
			}
		}

		internal static void Reset() {
			lock (s_Lock) {
				s_Requested.Clear();
				s_Pressed.Clear();
				s_Held.Clear();
				s_Previous.Clear();
				s_RequestedMouse = s_Mouse = Vector3.zero;
			}
		}
	}
}
