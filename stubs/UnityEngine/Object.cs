// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine {
	/// <summary>
	/// The base of everything the engine owns. A destroyed object compares equal to null, like in Unity.
	/// </summary>
	public class Object {
		static int s_NextInstanceID;

		int m_InstanceID;
		string m_Name = string.Empty;
		internal bool m_Destroyed;
		internal bool m_BeingDestroyed;

		public Object() {
			m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
		}

		/// <summary>The object's name; a component shares its GameObject's name.</summary>
		public string name {
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }

		internal virtual void SetName(string value) { m_Name = value ?? string.Empty; }

		/// <summary>A number unique to this object for the whole run.</summary>
		public int GetInstanceID() { return m_InstanceID; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other) {
			Object o = other as Object;
			if (o == null && other != null) return false;
			return CompareBaseObjects(this, o);
		}

		static bool CompareBaseObjects(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
			bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }

		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

		/// <summary>True when the object exists and is not destroyed.</summary>
		public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.m_Destroyed; }

		/// <summary>Destroys the object after the current frame's updates.</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		/// <summary>Destroys the object once <paramref name="t"/> seconds of game time have passed (at the end of that frame).</summary>
		public static void Destroy(Object obj, float t) {
			if (!obj) return;
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		/// <summary>Destroys the object at once: OnDisable then OnDestroy run before this returns.</summary>
		public static void DestroyImmediate(Object obj) {
			if (!obj) return;
			PlayerLoop.DestroyNow(obj);
		}

		/// <summary>Keeps the object's root GameObject alive when a scene is loaded in Single mode.</summary>
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			go.transform.root.gameObject.m_Scene = PlayerLoop.DontDestroyOnLoadScene;
		}

		/// <summary>Clones the object: a GameObject (or a component's GameObject) with its components and children, else a shallow copy.</summary>
		public static Object Instantiate(Object original) {
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			return PlayerLoop.Clone(original, false, default(Vector3), default(Quaternion));
		}

		/// <summary>Clones the object and places the clone at the given world position and rotation.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			return PlayerLoop.Clone(original, true, position, rotation);
		}

		/// <summary>Clones the object and returns the clone as the same type.</summary>
		public static T Instantiate<T>(T original) where T : Object {
			return (T)Instantiate((Object)original);
		}

		/// <summary>The first live object of the type (components only on active GameObjects), or null.</summary>
		public static T FindObjectOfType<T>() where T : Object {
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>The first live object of the type (components only on active GameObjects), or null.</summary>
		public static Object FindObjectOfType(Type type) {
			foreach (Object o in PlayerLoop.FindObjects(type)) return o;
			return null;
		}

		/// <summary>All live objects of the type (components only on active GameObjects).</summary>
		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> result = new List<T>();
			foreach (Object o in PlayerLoop.FindObjects(typeof(T))) result.Add((T)o);
			return result.ToArray();
		}

		/// <summary>All live objects of the type (components only on active GameObjects).</summary>
		public static Object[] FindObjectsOfType(Type type) {
			return new List<Object>(PlayerLoop.FindObjects(type)).ToArray();
		}

		/// <summary>A shallow copy with a new instance id; used by Instantiate for objects other than GameObjects and components.</summary>
		internal Object ShallowClone() {
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = Interlocked.Increment(ref s_NextInstanceID);
			return copy;
		}
	}
}
