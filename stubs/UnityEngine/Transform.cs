// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Position, rotation and scale of a GameObject and its place in the hierarchy. World values are computed plainly
	/// from the parents' local values.
	/// </summary>
	public class Transform : Component, IEnumerable {
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

		/// <summary>Set true by the engine whenever the transform changes; scripts clear it.</summary>
		public bool hasChanged { get; set; } = true;

		/// <summary>The parent; setting it keeps the world position, like SetParent(p).</summary>
		public Transform parent {
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		/// <summary>The topmost transform of the hierarchy.</summary>
		public Transform root {
			get {
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>Moves the transform under <paramref name="p"/> (null: to the root); keeps its world pose when <paramref name="worldPositionStays"/>.</summary>
		public void SetParent(Transform p, bool worldPositionStays) {
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent) {
				if (t == this) {
					Debug.LogError("Cannot make a transform a child of itself or of its own children.");
					return;
				}
			}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = p;
			if (p != null) {
				p.m_Children.Add(this);
				gameObject.m_Scene = p.gameObject.m_Scene;
			}
			if (worldPositionStays) {
				position = worldPos;
				rotation = worldRot;
				Vector3 ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
				m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
			}
			hasChanged = true;
			bool isActive = gameObject.activeInHierarchy;
			if (isActive && !wasActive) PlayerLoop.ActivateHierarchy(gameObject);
			else if (!isActive && wasActive) PlayerLoop.DeactivateHierarchy(gameObject);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		/// <summary>The number of direct children.</summary>
		public int childCount { get { return m_Children.Count; } }

		/// <summary>The child at the index, in the order they were parented.</summary>
		public Transform GetChild(int index) { return m_Children[index]; }

		/// <summary>The child with that name, or a path "a/b/c" of names below this transform; null if none. Inactive children count.</summary>
		public Transform Find(string name) {
			if (name == null) return null;
			Transform current = this;
			foreach (string part in name.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = null;
				if (part == "..") next = current.m_Parent;
				else {
					foreach (Transform c in current.m_Children) {
						if (c.name == part) {
							next = c;
							break;
						}
					}
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		/// <summary>The old name of Find.</summary>
		public Transform FindChild(string name) { return Find(name); }

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public Vector3 localPosition {
			get { return m_LocalPosition; }
			set {
				m_LocalPosition = value;
				hasChanged = true;
			}
		}

		public Quaternion localRotation {
			get { return m_LocalRotation; }
			set {
				m_LocalRotation = value;
				hasChanged = true;
			}
		}

		public Vector3 localScale {
			get { return m_LocalScale; }
			set {
				m_LocalScale = value;
				hasChanged = true;
			}
		}

		public Vector3 localEulerAngles {
			get { return m_LocalRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		/// <summary>The world position.</summary>
		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		/// <summary>The world rotation.</summary>
		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : Mul(m_Parent.rotation, m_LocalRotation); }
			set { localRotation = m_Parent == null ? value : Mul(Inverse(m_Parent.rotation), value); }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		/// <summary>The world scale, as the product of the local scales (ignoring skew, like Unity's approximation).</summary>
		public Vector3 lossyScale {
			get { return m_Parent == null ? m_LocalScale : Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 right { get { return Rotate(rotation, new Vector3(1f, 0f, 0f)); } }

		public Vector3 up { get { return Rotate(rotation, new Vector3(0f, 1f, 0f)); } }

		public Vector3 forward { get { return Rotate(rotation, new Vector3(0f, 0f, 1f)); } }

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		/// <summary>From this transform's local space to world space.</summary>
		public Vector3 TransformPoint(Vector3 position) {
			Vector3 p = Add(m_LocalPosition, Rotate(m_LocalRotation, Scale(m_LocalScale, position)));
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		/// <summary>From world space to this transform's local space.</summary>
		public Vector3 InverseTransformPoint(Vector3 position) {
			Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			p = Rotate(Inverse(m_LocalRotation), new Vector3(p.x - m_LocalPosition.x, p.y - m_LocalPosition.y, p.z - m_LocalPosition.z));
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		/// <summary>Rotates by Euler angles in local space.</summary>
		public void Rotate(Vector3 eulerAngles) { localRotation = Mul(m_LocalRotation, Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z)); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		/// <summary>Moves along the transform's own axes.</summary>
		public void Translate(Vector3 translation) { position = Add(position, Rotate(rotation, translation)); }

		// Plain maths on the fields, so the transform needs only the maths types' constructors.

		static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		static Quaternion Inverse(Quaternion q) {
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n <= 0f) return new Quaternion(0f, 0f, 0f, 1f);
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		static Quaternion Mul(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Vector3 Rotate(Quaternion q, Vector3 v) {
			// v + 2w(u x v) + 2u x (u x v), with u the vector part of q.
			float cx = q.y * v.z - q.z * v.y, cy = q.z * v.x - q.x * v.z, cz = q.x * v.y - q.y * v.x;
			float dx = q.y * cz - q.z * cy, dy = q.z * cx - q.x * cz, dz = q.x * cy - q.y * cx;
			return new Vector3(v.x + 2f * (q.w * cx + dx), v.y + 2f * (q.w * cy + dy), v.z + 2f * (q.w * cz + dz));
		}
	}
}
