// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): renderers, meshes, materials and shaders hold what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		Material[] m_SharedMaterials = new Material[0];
		readonly HashSet<Material> m_Owned = new HashSet<Material>(ReferenceEqualityComparer.Instance);

		public bool enabled { get; set; } = true;

		public Material sharedMaterial {
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set {
				if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
				m_SharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials {
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>This renderer's own copy of the first material: the shared one is copied on first use, named
		/// "name (Instance)" (a blank "Standard" material when none is set), so changes do not reach other renderers.</summary>
		public Material material {
			get {
				if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
				return Own(0);
			}
			set { sharedMaterial = value; if (value != null) m_Owned.Add(value); }
		}

		/// <summary>This renderer's own copies of all its materials, as for material.</summary>
		public Material[] materials {
			get {
				for (int i = 0; i < m_SharedMaterials.Length; i++) Own(i);
				return (Material[])m_SharedMaterials.Clone();
			}
			set {
				sharedMaterials = value;
				foreach (Material m in m_SharedMaterials) if (m != null) m_Owned.Add(m);
			}
		}

		Material Own(int i) {
			Material m = m_SharedMaterials[i];
			if (m == null) m = new Material(Shader.Find("Standard"));
			else if (m_Owned.Contains(m)) return m;
			else m = new Material(m) { name = m.name + " (Instance)" };
			m_Owned.Add(m);
			m_SharedMaterials[i] = m;
			return m;
		}
	}

	public class MeshRenderer : Renderer {
	}

	public class SkinnedMeshRenderer : Renderer {
		public Transform rootBone { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Mesh sharedMesh { get; set; }
	}

	public class MeshFilter : Component {
		readonly HashSet<Mesh> m_Owned = new HashSet<Mesh>(ReferenceEqualityComparer.Instance);

		public Mesh sharedMesh { get; set; }

		/// <summary>This filter's own copy of the mesh: the shared one is copied on first use (a new empty mesh when none is set).</summary>
		public Mesh mesh {
			get {
				Mesh m = sharedMesh;
				if (m != null && m_Owned.Contains(m)) return m;
				m = m == null ? new Mesh() : new Mesh(m);
				m_Owned.Add(m);
				sharedMesh = m;
				return m;
			}
			set { sharedMesh = value; if (value != null) m_Owned.Add(value); }
		}
	}

	public struct BoneWeight {
		public int boneIndex0;
		public float weight0;
	}

	/// <summary>Array properties give and take copies, as in Unity.</summary>
	public class Mesh : Object {
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_Uv = new Vector2[0];
		Vector2[] m_Uv2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];

		public Mesh() { }

		internal Mesh(Mesh source) {
			name = source.name + " Instance";
			m_Vertices = source.m_Vertices; m_Normals = source.m_Normals; m_Tangents = source.m_Tangents;
			m_Uv = source.m_Uv; m_Uv2 = source.m_Uv2; m_Colors = source.m_Colors; m_Triangles = source.m_Triangles;
			m_BoneWeights = source.m_BoneWeights; m_Bindposes = source.m_Bindposes; bounds = source.bounds;
		}

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
		public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }

		/// <summary>Setting the triangles recalculates the bounds from the vertices they use, as in Unity.</summary>
		public int[] triangles {
			get { return Copy(m_Triangles); }
			set {
				m_Triangles = Copy(value);
				if (m_Triangles.Length == 0) return;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				foreach (int i in m_Triangles) {
					if (i < 0 || i >= m_Vertices.Length) continue;
					Vector3 v = m_Vertices[i];
					min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
					max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
				}
				if (min.x <= max.x) bounds = new Bounds((min + max) * 0.5f, max - min);
			}
		}

		public Bounds bounds { get; set; }

		/// <summary>Empties every vertex array and the triangles.</summary>
		public void Clear() {
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
			m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
			m_BoneWeights = new BoneWeight[0];
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
	}

	/// <summary>A shader is only its name: Find gives a placeholder of that name.</summary>
	public class Shader : Object {
		public static Shader Find(string name) {
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	/// <summary>Keeps every property set on it; color is "_Color" and mainTexture "_MainTex", as in Unity's shaders.</summary>
	public class Material : Object {
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		int m_RenderQueue = -1;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source) {
			name = source.name;
			shader = source.shader;
			m_RenderQueue = source.m_RenderQueue;
			foreach (KeyValuePair<string, float> p in source.m_Floats) m_Floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector4> p in source.m_Vectors) m_Vectors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Color> p in source.m_Colors) m_Colors[p.Key] = p.Value;
			foreach (KeyValuePair<string, Texture> p in source.m_Textures) m_Textures[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		/// <summary>The queue set on the material, else the shader's (2000, geometry).</summary>
		public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; } set { m_RenderQueue = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		/// <summary>True for "_Color", "_MainTex" and any property set on the material.</summary>
		public bool HasProperty(string propertyName) {
			return propertyName == "_Color" || propertyName == "_MainTex" || m_Floats.ContainsKey(propertyName)
				|| m_Vectors.ContainsKey(propertyName) || m_Colors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return m_Floats.TryGetValue(propertyName, out v) ? v : 0f; }

		/// <summary>A colour and a vector of the same name are one property, as on the GPU.</summary>
		public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; m_Vectors.Remove(propertyName); }
		/// <summary>The colour set under that name; white for an unset "_Color", else clear.</summary>
		public Color GetColor(string propertyName) {
			Color c;
			if (m_Colors.TryGetValue(propertyName, out c)) return c;
			Vector4 v;
			if (m_Vectors.TryGetValue(propertyName, out v)) return v;
			return propertyName == "_Color" ? Color.white : Color.clear;
		}

		public void SetVector(string propertyName, Vector4 value) { m_Vectors[propertyName] = value; m_Colors.Remove(propertyName); }

		public void SetTexture(string propertyName, Texture value) { m_Textures[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
	}
}
