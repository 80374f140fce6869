/*
 * Chooses one table layout from an inspector list, based on screen aspect or HD mode, and then
 * applies it. Applying it activates chip trays and chairs, loads the table model, shifts and
 * scales the betting board, number display, voice display and history, and moves the roulettist.
 * InitActiveSetup has to run first because every later step reads ActiveConfig. Serialize writes
 * the names and local positions of this object's transform tree as JSON.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Managers/TableConfig")]
public class TableConfig : MonoBehaviour {
	private const float ASPECT_DETECT_DELTA = 0.05f;

	// Singleton instance
	public static TableConfig instance;

	[Serializable]
	public class TransformTweak {
		public Vector3 Offset = Vector3.zero;
		public Vector3 Scale = Vector3.one;
	}
	
	[Serializable]
	public class MeshConfig {
		public bool Static;
		public float AnimationPhase;
		
		public Vector3 Offset = Vector3.zero;
		public Vector3 Scale = Vector3.one;
	}
	
	[Serializable]
	public class TableSetup {
		public string ConfigName;
		public Transform TableModel;
		public string TableModelResource;
		public string WheelModelResource;
		public string CameraAnimationPrefix;
		public Transform NotWinChipsPlace;
		public Transform PlayerWinChipsCollectPlace;
		public Transform OwnWinPlace;
		public GUIChipTray OwnChipTray;
		public GUIChipTray[] OpponentsTrays;
		public int MaxChipNumInTray;
		/// <summary>
		/// SetupChairs fills this from each chair's PayPlace; the inspector does not set it.
		/// </summary>
		[NonSerialized] public Transform[] PayPlaces;
		public ChipAnimator.BankPlaceDesc[] LoseStacks;
		public Transform BetsInfoButtonPlaceFrench;
		public Transform BetsInfoButtonPlaceOther;
		public Vector2 BetsInfoOffset;
		public Vector2 BetsInfoScale = Vector2.one;

		public MeshConfig TabloConfig;
		public MeshConfig NumConfig;
		public MeshConfig VoiceConfig;
		public MeshConfig AmericanRoulettist;

		public GUIChair[] Chairs;

		public TransformTweak PlayAreaTweak;

		public Vector2 ChairButtonsOffset;
	};

	[SerializeField] private TableSetup[] m_SetupList;

	[SerializeField] private Transform[] m_BankStaticPlaces;
	public TableSetup ActiveConfig { get; private set; }
	public Transform[] StaticChipsPlaces {
		get { return m_BankStaticPlaces; }
	}

	private Roulette m_Roulette;
	
	void Awake() {
		instance = this;
	}
	
	public void Init() {
		m_Roulette = FindObjectOfType<Roulette>();
		InitActiveSetup();
		
		SetupTrays();
		SetupChairs();

		SetUpTableMesh();
		SetUpTransform();

		SetupAmericanRoulettist();
		SetupMaterialQueues();
	}
	
	public string Serialize() {
		return ToJSON(transform);
	}
	
	private void SetupMaterialQueues() {
		GameObject palmLeafs = GameObject.Find("Palm_01_Leafs");
		if (palmLeafs != null) {
			// Changes the shared material, so every renderer that uses it gets the new queue.
			palmLeafs.GetComponent<Renderer>().sharedMaterials[0].renderQueue = 3006;
		} else {
			Print.LogError("Can't find Palm_01_Leafs!");
		}
	}
	
	private void SetupTrays() {
		foreach (GUIChipTray tray in ActiveConfig.OpponentsTrays) {
			tray.gameObject.SetActive(true);
		}
		ActiveConfig.OwnChipTray.gameObject.SetActive(true);
	}
	
	private void SetupChairs() {
		List<GUIChair> chairs = new List<GUIChair>();
		// Expects children named Chairs/<ConfigName>/0 to 4, each with a GUIChair. The Chairs
		// array is replaced by these five.
		Transform setup = transform.FindChild("Chairs").FindChild(ActiveConfig.ConfigName);
		for (int i = 0; i < 5; ++i) {
			chairs.Add(setup.FindChild(i.ToString()).GetComponent<GUIChair>());
		}
		ActiveConfig.Chairs = chairs.ToArray();
		List<Transform> payPLaces = new List<Transform>();
		foreach (GUIChair chair in ActiveConfig.Chairs) {
			chair.gameObject.SetActive(true);
			payPLaces.Add(chair.PayPlace);
		}
		ActiveConfig.PayPlaces = payPLaces.ToArray();
	}
	
	/// <summary>
	/// Offsets are added to the current positions, so each call shifts the objects again, while
	/// scales are assigned outright.
	/// </summary>
	private void SetUpTransform() {
		m_Roulette.Tablo.transform.parent.localScale = ActiveConfig.TabloConfig.Scale;
		m_Roulette.GetConfig().Cells.transform.parent.localScale = ActiveConfig.TabloConfig.Scale;
		m_Roulette.Tablo.transform.parent.position += ActiveConfig.TabloConfig.Offset;
		m_Roulette.GetConfig().Cells.transform.parent.position += ActiveConfig.TabloConfig.Offset;
		m_Roulette.GetConfig().TapViewVoice.transform.parent.transform.position += ActiveConfig.VoiceConfig.Offset;
		m_Roulette.TabloVoice.transform.position += ActiveConfig.VoiceConfig.Offset;
		m_Roulette.TabloVoice.transform.localScale = ActiveConfig.VoiceConfig.Scale;
		
		m_Roulette.TabloNum.transform.localScale = ActiveConfig.NumConfig.Scale;
		m_Roulette.TabloNum.transform.position += ActiveConfig.NumConfig.Offset;
		
		// The history and its buttons reuse the number display's offset.
		m_Roulette.History.transform.position += ActiveConfig.NumConfig.Offset;
		foreach(GameObject gObj in m_Roulette.History.GetHistoryButtons()) {
			gObj.transform.position += ActiveConfig.NumConfig.Offset;
		}
	}
	
	private void SetupAmericanRoulettist() {
		Transform roulettist = ExtensionTransform.Search(transform.parent, "AmericanRoulettist");
		roulettist.transform.position += ActiveConfig.AmericanRoulettist.Offset;
	}
	
	private void SetUpTableMesh() {
		string meshPath = string.Format("Prefabs/{0}", ActiveConfig.TableModelResource);
		Print.Log("Loading table mesh prefab from: " + meshPath);
		UnityEngine.Object tableMeshPrefab = AssetBundleManager.instance.LoadAsset(meshPath);
		if (tableMeshPrefab != null) {
			ActiveConfig.TableModel = (Instantiate(tableMeshPrefab) as GameObject).transform;
		} else {
			Print.LogError("Couldn't load table mesh prefab!");
		}
		// If loading failed, TableModel keeps the value it already had, and that transform is
		// reparented instead.
		ActiveConfig.TableModel.parent = m_Roulette.ModelsRoot;
	}

	void InitActiveSetup() {
		float aspect = UICamera.aspect;
		Print.Log(string.Format("Aspect: {0}", aspect));
		// The 0.05 margin shifts each ratio up before it is compared with the thresholds. Example:
		// 16:9 is 1.778, which becomes 1.828 and selects entry 1. 16:10 is 1.6, which becomes 1.65
		// and selects entry 0. 4:3 is 1.333, which becomes 1.383 and selects entry 2.
		aspect += ASPECT_DETECT_DELTA;
		// HD mode wins whatever the aspect, and it needs the list to hold a fourth entry.
		if (AppConfig.IS_HD) {
			Print.Log("Use HD table config");
			ActiveConfig = m_SetupList[3];
		}
		else if (aspect > 1.775f) {
			Print.Log("Use wide aspect");
			ActiveConfig = m_SetupList[1];
		} else if (aspect > 1.5f) {
			Print.Log("Use 3:2 aspect");
			ActiveConfig = m_SetupList[0];
		} else {
			Print.Log("Use 4:3 aspect");
			ActiveConfig = m_SetupList[2];
		}
	}
	
	private string ToJSON(Transform _T) {
		return MiniJSON.Serialize(TransformData(_T));
	}
	
	/// <summary>
	/// Recursively builds the name, the local x, y and z, and a childs list. The "#.00" format
	/// drops a leading zero, so 0.5 becomes ".50" and 0 becomes ".00".
	/// </summary>
	private Hashtable TransformData(Transform _T) {
		Hashtable tr = new Hashtable();
		tr["name"] = _T.name;
		tr["x"] = _T.localPosition.x.ToString("#.00");
		tr["y"] = _T.localPosition.y.ToString("#.00");
		tr["z"] = _T.localPosition.z.ToString("#.00");
		ArrayList childsJ = new ArrayList();
		foreach (Transform t in _T) {
			childsJ.Add(TransformData(t));
		}
		tr["childs"] = childsJ;
		return tr;
	}
}
