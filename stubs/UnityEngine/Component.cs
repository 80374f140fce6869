// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;

namespace UnityEngine {
	/// <summary>
	/// A part of a GameObject. Placeholders for art, sound and physics derive from it.
	/// </summary>
	public class Component : Object {
		internal GameObject m_GameObject;

		/// <summary>The GameObject this component is attached to.</summary>
		public GameObject gameObject { get { return m_GameObject; } }

		/// <summary>The Transform of the GameObject.</summary>
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

		/// <summary>The GameObject's tag.</summary>
		public string tag {
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		internal override string GetName() { return m_GameObject == null ? base.GetName() : m_GameObject.name; }

		internal override void SetName(string value) {
			if (m_GameObject == null) base.SetName(value);
			else m_GameObject.name = value;
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
	}
}
