/*
 * Merges many small meshes into one Unity mesh so they draw as a single object, while each
 * MeshPiece keeps its own source vertices and its slot in the shared lists. Moving, rotating or
 * removing a piece rewrites only that slot from the piece's source data and sets a dirty flag.
 * LateUpdate then rebuilds the mesh at most once per frame. A combiner whose MeshFilter already
 * exists at Awake is treated as stored: its serialized pieces are linked back to it, its editable
 * lists are dropped, and it never rebuilds its mesh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MeshCombiner : MonoBehaviour {
	/// <summary>
	/// Handle to one mesh inside a combiner. VertexIndex and TrisIndex mark where its data starts
	/// in the combined lists, the arrays hold the untransformed source, and Position and Rotation
	/// record the last transform applied. Only the index, pivot and transform fields carry
	/// SerializeField, so the source arrays are not stored with it.
	/// </summary>
	[Serializable]
	public class MeshPiece {
		public MeshPiece(MeshCombiner _Combiner, Vector3[] _Vertices, Vector3[] _Normals, Vector2[] _UV, 
			int _VertexIndex, int[] _Tris, int _TrisIndex, Vector3 _Pivot) {
			m_Combiner = _Combiner;
			Vertices = _Vertices;
			Normals = _Normals;
			UV = _UV;
			Tris = _Tris;

			VertexIndex = _VertexIndex;
			TrisIndex = _TrisIndex;
			
			Pivot = _Pivot;
			Position = Vector3.zero;
			Rotation = Vector3.zero;
			InitPos = _Pivot;
		}
		
		private MeshCombiner m_Combiner;
		public object Owner { get; set; }
		
		[SerializeField] private int m_SFVertexIndex;
		public int VertexIndex {
			get {
				return m_SFVertexIndex;
			}
			private set {
				m_SFVertexIndex = value;
			}
		}
		
		[SerializeField] private int m_SFTrisIndex;
		public int TrisIndex {
			get {
				return m_SFTrisIndex;
			}
			private set {
				m_SFTrisIndex = value;
			}
		}
		
		private Vector3[] m_SFVertices;
		public Vector3[] Vertices {
			get {
				return m_SFVertices;
			}
			private set {
				m_SFVertices = value;
			}
		}
		
		private Vector3[] m_SFNormals;
		public Vector3[] Normals {
			get {
				return m_SFNormals;
			}
			private set {
				m_SFNormals = value;
			}
		}
		
		private Vector2[] m_SFUV;
		public Vector2[] UV {
			get {
				return m_SFUV;
			}
			private set {
				m_SFUV = value;
			}
		}
		
		private int[] m_SFTris;
		public int[] Tris {
			get {
				return m_SFTris;
			}
			private set {
				m_SFTris = value;
			}
		}
		
		[SerializeField] private Vector3 m_SFPivot;
		public Vector3 Pivot {
			get {
				return m_SFPivot;
			}
			private set {
				m_SFPivot = value;
			}
		}
		
		[SerializeField] private Vector3 m_SFPosition;
		public Vector3 Position {
			get {
				return m_SFPosition;
			}
			set {
				m_SFPosition = value;
			}
		}
		
		[SerializeField] private Vector3 m_SFRotation;
		public Vector3 Rotation {
			get {
				return m_SFRotation;
			}
			set {
				m_SFRotation = value;
			}
		}

		[SerializeField] private Vector3 m_SFInitPos;
		public Vector3 InitPos {
			get {
				return m_SFInitPos;
			}
			set {
				m_SFInitPos = value;
			}
		}
		
		public Vector3[] WCSVertices {
			get {
				Vector3 [] res = new Vector3[Vertices.Length];
				for (int i = 0; i < res.Length; ++i) {
					res[i] = Vertices[i] + Position;
				}
				return res;
			}
		}

		public Material Material {
			get {
				return m_Combiner.GetComponent<Renderer>().material;
			}
		}

		public void Release() {
			m_Combiner = null;
		}

		public void SetCombiner(MeshCombiner _Combiner) {
			m_Combiner = _Combiner;
		}
		
		public void SetPos(Vector3 _Pos) {
			m_Combiner.SetPosition(this, _Pos);
		}
		
		public void Rotate(Vector3 _Angle) {
			m_Combiner.Rotate(this, _Angle);
		}
		
		public void SetPosAndRot(Vector3 _Pos, Vector3 _Rot) {
			m_Combiner.SetPosAndRot(this, _Pos, _Rot);
		}
		
		public void ModifyTangents(Vector4[] _Tangents) {
			m_Combiner.ModifyTangents(this, _Tangents);
		}

		public void Remove() {
			m_Combiner.Remove(this);
		}

		/// <summary>
		/// After this the piece can no longer be moved, rotated or removed, and WCSVertices cannot
		/// be built, because all of these read Vertices.
		/// </summary>
		public void FreeSrc() {
			m_SFVertices = null;
			m_SFNormals = null;
			m_SFUV = null;
			m_SFTris = null;
		}
		
		public void SetLayer(int _Layer) {
			if (m_Combiner != null) {
				m_Combiner.gameObject.SetLayer(_Layer);
			}
		}
	}
	

    private MeshFilter m_MeshFilter;
    private Mesh m_Mesh;
    
	/// <summary>
	/// These lists run in parallel by vertex index. m_Tris is the exception: it holds indices that
	/// are already offset into these lists.
	/// </summary>
	private List<Vector3> m_Vertices = new List<Vector3>();
	private List<Vector3> m_Normals = new List<Vector3>();
	private List<Vector2> m_UV = new List<Vector2>();
	private List<int> m_Tris = new List<int>();
	private List<Vector4> m_Tangents = new List<Vector4>();

	/// <summary>
	/// LateUpdate reads these dirty flags. m_Changed is set after a mesh is added, m_VertsChanged
	/// after a piece is moved, rotated or removed, and m_TangentsChanged after tangent edits alone.
	/// </summary>
	private bool m_Changed = false;
	private bool m_VertsChanged = false;
	private bool m_TangentsChanged = false;

	/// <summary>
	/// m_ActiveRefs counts pieces added minus pieces removed. m_Done is set once a mesh has been
	/// refused, and IsEmpty needs both conditions.
	/// </summary>
	private int m_ActiveRefs = 0;
	private bool m_Done = false;
	
	private List<MeshPiece> m_Pieces = new List<MeshPiece>();
    
	private int m_SerializedIndex = 0;
	private bool m_Serialized = false;

	[SerializeField] private bool m_CustomTangents;
	
	[SerializeField] private MeshPiece[] m_SFPieces;
	
	private static int counter = 0;
	
	/// <summary>
	/// Detaches every piece from this combiner so their handles no longer reach it, then drops the
	/// piece list and mesh references.
	/// </summary>
	public void Release() {
		for (int i = 0; i < m_Pieces.Count; ++i) {
			m_Pieces[i].Release();
			m_Pieces[i] = null;
		}
		m_Pieces.Clear();
		m_Pieces = null;
		m_MeshFilter = null;
		m_Mesh = null;
	}

	/// <summary>
	/// Awake runs inside AddComponent, before the renderer or any MeshFilter exists, so it takes
	/// the non-stored path and creates a fresh mesh.
	/// </summary>
	public static MeshCombiner Instantiate(Material _Material) {
		GameObject Go = new GameObject("MeshCombiner");
		MeshCombiner mc = Go.AddComponent<MeshCombiner>();
		Go.AddComponent<MeshRenderer>();
		mc.GetComponent<Renderer>().sharedMaterial = _Material;
		return mc;
	}
	
	public bool IsEmpty { get { return m_Done && m_ActiveRefs == 0; } }
    
	void Awake() {
		// A MeshFilter present at this point means the object was loaded with its mesh already
		// built. The stored pieces are therefore relinked and the editable lists freed, instead of
		// a new mesh being created.
		m_Serialized = gameObject.GetComponent<MeshFilter>() != null;
		if (!m_Serialized) {
	        m_MeshFilter = gameObject.AddComponent<MeshFilter>();
	        m_Mesh = new Mesh();
        	m_MeshFilter.mesh = m_Mesh;
		}
		else {
			for (int i = 0; i < m_SFPieces.Length; ++i) {
				m_SFPieces[i].SetCombiner(this);
			}
			for (int i = 0; i < m_Pieces.Count; ++i) {
				m_Pieces[i].FreeSrc();
			}
			FreeSrc();
		}
	}
	
    void LateUpdate()
    {
		if (m_Serialized)
			return;

        // A full rebuild covers vertex edits as well, while tangent-only edits just reassign
        // tangents. Clear runs first so the old triangles never point past the newly assigned
        // vertex array.
        if (m_Changed || m_VertsChanged)
        {
			m_Mesh.Clear();

            m_Mesh.vertices = m_Vertices.ToArray();
            m_Mesh.uv = m_UV.ToArray();
            m_Mesh.normals = m_Normals.ToArray();
            m_Mesh.triangles = m_Tris.ToArray();
			m_Mesh.tangents = m_Tangents.ToArray();
			// A fixed 1000-unit box around the origin replaces recalculated bounds, so the mesh is
			// not culled while pieces move inside it.
			m_Mesh.bounds = new Bounds(Vector3.zero, 1000f*Vector3.one);

			m_Changed = false;
			m_VertsChanged = false;
        } else if (m_TangentsChanged) {
			m_Mesh.tangents = m_Tangents.ToArray();
			m_TangentsChanged = false;
		}
    }
	
	public void FreeSrc() {
		m_Vertices.Clear();
		m_Vertices = null;
		m_Normals.Clear();
		m_Normals = null;
		m_UV.Clear();
		m_UV = null;
		m_Tris.Clear();
		m_Tris = null;
		m_Tangents.Clear();
		m_Tangents = null;
	}
	
	/// <summary>
	/// Returns the stored pieces one at a time in array order. It returns null after the last one,
	/// or when nothing was stored.
	/// </summary>
	public MeshPiece GetSerializedMesh() {
		if (m_SFPieces != null && m_SerializedIndex < m_SFPieces.Length) {
			m_SerializedIndex++;
			return m_SFPieces[m_SerializedIndex-1];
		}
		return null;
	}
	
	public MeshPiece AddMesh(Mesh _Mesh, Vector3 _Position, bool _CustomTangents = false) {
		// A mesh is refused when its vertex count plus the current triangle-index count exceeds
		// 65534. The combiner is then marked done, and MeshBuffer opens a new one.
		if (_Mesh.vertices.Length + m_Tris.Count > 65534) {
			m_Done = true;
			return null;
		}

		m_ActiveRefs++;
		
		int newVertIndex = m_Vertices.Count;
		int newTrisIndex = m_Tris.Count;
		
		m_Vertices.AddRange(_Mesh.vertices);
		m_Normals.AddRange(_Mesh.normals);
		m_UV.AddRange(_Mesh.uv);
		// The flag covers the whole combiner and takes its value from the latest call. When it is
		// set, each new vertex gets a zero tangent, to be filled later through ModifyTangents.
		m_CustomTangents = _CustomTangents;
		if (!m_CustomTangents) {
			m_Tangents.AddRange(_Mesh.tangents);
		} else {
			m_Tangents.AddRange(new List<Vector4>(new Vector4[_Mesh.vertices.Length]));
		}
		m_Tris.AddRange(_Mesh.triangles);

		// Offsets the copied indices so they point at this piece's vertices. Example: with 100
		// vertices already held, an incoming triangle 0,1,2 is stored as 100,101,102.
		for (int i = newTrisIndex; i < newTrisIndex + _Mesh.triangles.Length; ++i) {
			m_Tris[i] = _Mesh.triangles[i-newTrisIndex] + newVertIndex;
		}
		
		MeshPiece newPiece = new MeshPiece(this, _Mesh.vertices, _Mesh.normals, _Mesh.uv, newVertIndex, _Mesh.triangles, newTrisIndex, _Position);
	
		// Overwrites the vertices just appended with positioned copies, using the piece's initial
		// zero rotation.
		SetPosition(newPiece, _Position);
		
		m_Changed = true;
			
		m_Pieces.Add(newPiece);
		
		return newPiece;
	}

	/// <summary>
	/// Rotation is applied about the piece's own origin before translation. Normals are rotated as
	/// well, while tangents stay as they were.
	/// </summary>
	public void SetPosAndRot(MeshPiece _Piece, Vector3 _Pos, Vector3 _Rotate) {
		for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i) {
			m_Vertices[i] = Quaternion.Euler(_Rotate) * _Piece.Vertices[i-_Piece.VertexIndex] + _Pos;
		}
		for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; i++)
			m_Normals[i] = Quaternion.Euler(_Rotate) * _Piece.Normals[i-_Piece.VertexIndex];
		_Piece.Position = _Pos;
		_Piece.Rotation = _Rotate;	
		
		m_VertsChanged = true;
	}
	
	/// <summary>
	/// Keeps the stored rotation. Normals are untouched because moving does not change orientation.
	/// </summary>
	public void SetPosition(MeshPiece _Piece, Vector3 _Pos) {
		for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i) {
			m_Vertices[i] = Quaternion.Euler(_Piece.Rotation) * _Piece.Vertices[i-_Piece.VertexIndex] + _Pos;
		}
		_Piece.Position = _Pos;
		
		m_VertsChanged = true;
	}
	
	/// <summary>
	/// Collapses the piece's vertices to the origin so its triangles become zero-area and draw
	/// nothing. The slot stays allocated and the triangles are kept.
	/// </summary>
	public void Remove(MeshPiece _Piece) {
		m_ActiveRefs--;
		for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i) {
			m_Vertices[i] = new Vector3(0,0,0);
		}
		m_VertsChanged = true;
	}
	
	/// <summary>
	/// Rotates around the stored Position. The angle replaces the previous rotation rather than
	/// adding to it, so Rotate(0,90,0) called twice leaves the piece at 90 degrees.
	/// </summary>
	public void Rotate(MeshPiece _Piece, Vector3 _Rotate) {
		for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i) {
			m_Vertices[i] = Quaternion.Euler(_Rotate) * _Piece.Vertices[i-_Piece.VertexIndex] + _Piece.Position;
		}
		for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; i++)
			m_Normals[i] = Quaternion.Euler(_Rotate) * _Piece.Normals[i-_Piece.VertexIndex];
		_Piece.Rotation = _Rotate;
		
		m_VertsChanged = true;
	}
	
	public void ModifyTangents(MeshPiece _Piece, Vector4[] _Tangents) {
		// Tangents are written only if the custom tangents flag is set. _Tangents must hold at
		// least one entry per piece vertex.
		if (!m_CustomTangents) {
			Print.LogError("Attempt to modify mesh tangents in the buffer without custom tangents flag!");
			return;
		}
		for (int i = _Piece.VertexIndex; i < _Piece.VertexIndex + _Piece.Vertices.Length; ++i) {
			m_Tangents[i] = _Tangents[i-_Piece.VertexIndex];
		}
		m_TangentsChanged = true;
	}
}
