/*
 * Groups mesh pieces into a list of child MeshCombiner objects that share one material, and fills
 * the newest combiner until it refuses a mesh, then starts another. Visibility and transparency
 * apply to the combiners together: Enabled toggles them and resets alpha to 1, while Fade sets
 * alpha on the active ones. Init adopts combiners that already exist as children, and
 * GetPrefetchedMesh then hands out their stored pieces.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshBuffer : MonoBehaviour {
	private Material m_Material;
	private List<MeshCombiner> m_Combiners = new List<MeshCombiner>();

	private bool m_Enabled = true;
	public bool Enabled {
		get {
			return m_Enabled;
		}
		// Switching on or off restores full opacity, so an earlier Fade does not carry over,
		// although m_Fade keeps its value.
		set {
			m_Enabled = value;
			foreach (MeshCombiner mc in m_Combiners) {			
				mc.gameObject.SetActive(value);
				if (mc.GetComponent<Renderer>().material.HasProperty("_Color")) {
					Color c = mc.GetComponent<Renderer>().material.color;
					mc.GetComponent<Renderer>().material.color = new Color(c.r, c.g, c.b, 1f);
				}
			}
		}
	}
	
	private float m_Fade = 1f;
	public float FadePhase {
		get {
			return m_Fade;
		}
	}
	
	void OnDestroy() {
		for (int i = 0; i < m_Combiners.Count; ++i) {
			m_Combiners[i].Release();
			m_Combiners[i] = null;
		}
		m_Combiners.Clear();
		m_Combiners = null;

		m_Material = null;
	}
	
	public static MeshBuffer Instantiate(Material _Material) {
		GameObject Go = new GameObject("MeshBuffer");
		MeshBuffer mb = Go.AddComponent<MeshBuffer>();
		mb.m_Material = _Material;
		return mb;
	}
	
	public void Init(Material _Material) {
		m_Material = _Material;
		// Each child must carry a MeshCombiner. It receives the material and is placed at the
		// origin, so the piece positions written into its vertices are not offset.
		foreach (Transform t in transform) {
			m_Combiners.Add(t.GetComponent<MeshCombiner>());
			m_Combiners[m_Combiners.Count-1].GetComponent<Renderer>().material = _Material;
			t.transform.position = Vector3.zero;
		}
	}
	
	public void Fade(float _Phase) {
		m_Fade = _Phase;
		foreach (MeshCombiner mc in m_Combiners) {			
			// Inactive combiners are skipped, and re-enabling them through Enabled sets alpha back
			// to 1. Example: Fade(1.4) stores 1.4 but writes alpha 1.
			if (mc.gameObject.activeSelf && mc.GetComponent<Renderer>().material.HasProperty("_Color")) {
				Color c = mc.GetComponent<Renderer>().material.color;
				mc.GetComponent<Renderer>().material.color = new Color(c.r, c.g, c.b, Mathf.Clamp01(_Phase));
			}
		}
	}

	public MeshCombiner.MeshPiece GetPrefetchedMesh() {
		// Walks the combiners in order and returns the next stored piece not yet handed out, or
		// null once none remain.
		foreach (MeshCombiner mc in m_Combiners) {
			MeshCombiner.MeshPiece mp = mc.GetSerializedMesh();
			if (mp != null) {
				return mp;
			}
		}
		return null;
	}
	
	public MeshCombiner.MeshPiece AddMesh(Mesh _Mesh, Vector3 _Pos, bool _NewMesh = false, bool _CustomTangents = false) {
		// Fills the last combiner first. When it is full, or _NewMesh is set, a new combiner is
		// added and the call is retried once. A mesh too big for an empty combiner yields null.
		MeshCombiner.MeshPiece newPiece = (!_NewMesh && m_Combiners.Count > 0) ? m_Combiners[m_Combiners.Count-1].AddMesh(_Mesh, _Pos, _CustomTangents) : null;
		if (newPiece == null) {
			m_Combiners.Add(MeshCombiner.Instantiate(m_Material));
			m_Combiners[m_Combiners.Count-1].transform.parent = transform;
			return m_Combiners[m_Combiners.Count-1].AddMesh(_Mesh, _Pos, _CustomTangents);
		}
		return newPiece;
	}
}
