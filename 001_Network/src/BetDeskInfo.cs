/*
 * Builds a bet-desk texture. Init stores the category, instantiates the camera prefab composition
 * and sets its title. It then lets the subclass fill the bet labels in InitBetLabels, which can
 * call SetMinBetValue and SetMaxBetValue. The composition is rendered once into a 512×512 render
 * texture, copied into a Texture2D, and placed on the Desk_Info child's material. After that the
 * composition is destroyed, so the label fields are usable only during InitBetLabels.
 */
using UnityEngine;

public abstract class BetDeskInfo : MonoBehaviour
{
	private GameObject m_MinBetLabel;
	private GameObject m_MaxBetLabel;
	private GameObject m_DeskLabel;
	private GameObject m_Desk;
	
	[SerializeField] private GameObject m_CameraPrefab;
	private GameObject m_Composition;
	private GameObject m_Objects;
	private Camera m_Camera;

	protected Category m_TableCategory;

	public virtual void Init(Category _tableCategory)
	{
		m_TableCategory = _tableCategory;
		InitBetMap();
	}

	protected abstract void InitBetLabels();
	
	protected void SetMinBetValue(double _Value)
	{
		SetBetLabel(m_MinBetLabel.GetComponent<TextMesh>(), Language.Get("GAME_BETDESK_MIN_PARAMS"), _Value);
	}

	protected void SetMaxBetValue(double _Value)
	{
		SetBetLabel(m_MaxBetLabel.GetComponent<TextMesh>(), Language.Get("GAME_BETDESK_MAX_PARAMS"), _Value);
	}

	private void SetBetLabel(TextMesh _Mesh, string _Format, double _Value)
	{
		string __BetStr = string.Format(_Format, _Value.ToString("C", Utility.CurrencyFormatInfo));
		// The label's current text serves as a length limit. Example: if it holds 8 characters and
		// the full currency string has 12, the shorter display form is used.
		if (__BetStr.Length > _Mesh.text.Length)
		{
			__BetStr = string.Format(_Format, Utility.ToDisplayCurrencyString(_Value));
		}
		_Mesh.text = __BetStr;
	}

	private void InitBetMap()
	{
		m_Desk = transform.FindChild("Desk_Info").gameObject;
		m_Composition = Instantiate(m_CameraPrefab);
		m_Camera = m_Composition.transform.FindChild("DeskInfoCamera").GetComponent<Camera>();
		m_Objects = m_Composition.transform.FindChild("DeskInfoObjects").gameObject;
		m_MaxBetLabel = m_Objects.transform.FindChild("MaxBetLabel").gameObject;
		m_MinBetLabel = m_Objects.transform.FindChild("MinBetLabel").gameObject;
		m_DeskLabel = m_Objects.transform.FindChild("BetsLabel").gameObject;

		m_DeskLabel.GetComponent<TextMesh>().text = Language.Get("GAME_BETDESK_TITLE");
		// Labels must be filled before the render below, because the snapshot is taken only once.
		InitBetLabels();	

		if(!m_Composition.activeSelf)
			m_Composition.SetActive(true);

		RenderTexture __RenderTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.Default);
		__RenderTexture.Create();

		m_Camera.enabled = true;
		m_Camera.targetTexture = __RenderTexture;
		m_Camera.targetTexture.anisoLevel = 0;
		m_Camera.Render();

		Texture2D __Snapshot = new Texture2D(512, 512, TextureFormat.ARGB32, true);
		__Snapshot.filterMode = FilterMode.Bilinear;
		__Snapshot.anisoLevel = 4;
		// ReadPixels copies from the active render texture, so it is set for the copy and cleared
		// afterward.
		RenderTexture.active = __RenderTexture;
		__Snapshot.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);
		__Snapshot.Apply();
		RenderTexture.active = null;
		m_Desk.GetComponent<Renderer>().material.mainTexture = __Snapshot;		
		// Only the Texture2D copy remains on the material once the composition is gone.
		DestroyImmediate(m_Composition);
		Resources.UnloadUnusedAssets();
	}
}
