// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// An object in a scene: a Transform plus components. Activation runs Awake/OnEnable/OnDisable through the hierarchy like Unity.
	/// </summary>
	public sealed class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal string m_Scene;

		/// <summary>The layer number, 0 to 31.</summary>
		public int layer { get; set; }

		/// <summary>The tag; "Untagged" by default.</summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) {
			this.name = name;
			m_Scene = PlayerLoop.SceneForNewObjects;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			PlayerLoop.RegisterGameObject(this);
		}

		public GameObject(string name, params Type[] components) : this(name) {
			foreach (Type t in components) AddComponent(t);
		}

		/// <summary>The object's Transform.</summary>
		public Transform transform { get { return m_Transform; } }

		/// <summary>The object itself.</summary>
		public GameObject gameObject { get { return this; } }

		/// <summary>Whether the object itself is set active, whatever its parents are.</summary>
		public bool activeSelf { get { return m_ActiveSelf; } }

		/// <summary>Whether the object and all its parents are active.</summary>
		public bool activeInHierarchy {
			get {
				for (Transform t = m_Transform; t != null; t = t.m_Parent) {
					if (!t.m_GameObject.m_ActiveSelf) return false;
				}
				return !m_Destroyed;
			}
		}

		/// <summary>Activates or deactivates the object; OnEnable/OnDisable run on the behaviours whose activity changes.</summary>
		public void SetActive(bool value) {
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool parentActive = m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy;
			m_ActiveSelf = value;
			if (!parentActive) return;
			if (value) PlayerLoop.ActivateHierarchy(this);
			else PlayerLoop.DeactivateHierarchy(this);
		}

		/// <summary>Adds a component; Awake (and OnEnable) run at once when the object is active.</summary>
		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds a component of the given type; Awake (and OnEnable) run at once when the object is active.</summary>
		public Component AddComponent(Type componentType) {
			if (componentType == typeof(Transform)) return m_Transform;
			Component c = AddComponentNoAwake(componentType);
			if (c != null && activeInHierarchy) PlayerLoop.AwakeAndEnable(c);
			return c;
		}

		internal Component AddComponentNoAwake(Type componentType) {
			if (m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract) {
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			PlayerLoop.RegisterComponent(c);
			return c;
		}

		/// <summary>The first component of the type on this object, or null.</summary>
		public T GetComponent<T>() {
			foreach (Component c in m_Components) {
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		/// <summary>The first component of the type on this object, or null.</summary>
		public Component GetComponent(Type type) {
			foreach (Component c in m_Components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		/// <summary>All components of the type on this object.</summary>
		public T[] GetComponents<T>() {
			List<T> result = new List<T>();
			foreach (Component c in m_Components) {
				if (c is T) result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		/// <summary>The first component of the type on this object or its active children, depth first.</summary>
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		/// <summary>The first component of the type on this object or its children, depth first.</summary>
		public T GetComponentInChildren<T>(bool includeInactive) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		/// <summary>All components of the type on this object and its active children, depth first.</summary>
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		/// <summary>All components of the type on this object and its children, depth first.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			List<T> result = new List<T>();
			CollectInChildren(this, includeInactive, result);
			return result.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result) {
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components) {
				if (c is T) result.Add((T)(object)c);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) CollectInChildren(child.m_GameObject, includeInactive, result);
		}

		/// <summary>The first component of the type on this object or its parents.</summary>
		public T GetComponentInParent<T>() {
			for (Transform t = m_Transform; t != null; t = t.m_Parent) {
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		/// <summary>The first active GameObject with that name, or a path "a/b" from a root; null if none.</summary>
		public static GameObject Find(string name) {
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0) {
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in PlayerLoop.LiveGameObjects()) {
					if (go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					Transform found = go.m_Transform.Find(path.Substring(slash + 1));
					if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
				}
				return null;
			}
			foreach (GameObject go in PlayerLoop.LiveGameObjects()) {
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		/// <summary>Calls the method of that name on every MonoBehaviour of this object; logs an error when none has it.</summary>
		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		/// <summary>Calls the method of that name (with no parameter or with the value) on every MonoBehaviour of this object; logs an error when none has it.</summary>
		public void SendMessage(string methodName, object value) {
			if (m_Destroyed || !activeInHierarchy) return;
			bool received = false;
			foreach (Component c in m_Components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				MethodInfo m = MagicMethods.FindMessage(mb.GetType(), methodName, value);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				try {
					m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
				} catch (Exception e) {
					Debug.LogException(e, mb);
				}
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	/// <summary>Thrown when a script uses a destroyed object.</summary>
	public class MissingReferenceException : Exception {
		public MissingReferenceException(string message) : base(message) {
		}
	}
}
