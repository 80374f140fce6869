/*
 * Represents one betting chip: its value, owner and type, its link to a Cell, and the visuals
 * around it, a text label and an optional shadow. A change to cost or enabled state invalidates
 * the linked Cell so it rebuilds its stack; Cell.AddChip and RemoveChip set and clear that link.
 * While linked, DoUpdate keeps the chip's x on the cell's enlarge path, and UpdateLabelPos turns
 * the label toward the GUI camera. Utilize hands the chip to its ChipStoreBase via UtilizeChip,
 * while Remove destroys it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/Chip")]
public class Chip : MonoBehaviour {
	private Cell m_Cell;
	private long m_Cost = 0;
	
	private Vector3 m_LabelUp = Vector3.forward * 0.031f;
	private Vector3 m_LabelDown = -Vector3.forward * 0.003f;
	private bool m_Enabled = true;

	[SerializeField]
	ChipType m_Type;

	private ChipStoreBase m_ChipStore;

	private Vector3 m_OriginalPos;

	private bool m_Invisible = false;

	private Animation m_Animation;

	private Quaternion m_LastRotation;

	private bool m_ShadowEnabled = false;

	public long FakeCost { get; set; }

	public GUICamera GUICamera { get; set; }
	
	public ChipType Type {
		get {
			return m_Type;
		}
		set {
			m_Type = (ChipType)value;
		}
	}

	public long OriginCost { get; set; }

	public long Cost {
		get {
			return m_Cost;
		}
		set {
			// The cell is invalidated only when the value actually changes.
			bool needToInvalidate = m_Cost != value;
			m_Cost = value;
			if (m_Cell != null && needToInvalidate)
				m_Cell.Invalidate();
		}
	}

	public PlayerBase Owner { get; set; }
	
	public long Wins { get; set; }
	public long Payout { get; set; }
	public int OpponentsColor { get; set; }

	public Vector3 Target { get; set; }
	public Vector3 Source { get; set; }

	public bool IsEnabled {
		get { return this.m_Enabled; }
	}

	public GameObject Label {
		get;
		set;
	}

	public GameObject Shadow {
		get;
		set;
	}

	public bool LabelDisabled {
		get {
			if (Label == null)
				return true;
			// A missing label counts as disabled.
			return !Label.GetComponent<Renderer>().enabled;
		}
		set {
			if (Label == null)
				return;

			if (LabelDisabled != value)
				Label.GetComponent<Renderer>().enabled = !value;
		}
	}

	public Renderer LabelRenderer {
		get {
			if (Label == null)
				return null;
			return Label.GetComponent<Renderer>();
		}
	}

	public bool BindToTheCell {
		get {
			return m_Cell != null;
		}
	}

	public Cell Cell {
		get {
			return m_Cell;
		}
		set {
			m_Cell = value;
		}
	}

	public static ChipType[] Types {
		get {
			// A new array of the five chip types is built on each access.
			return new ChipType[] { ChipType.Red, ChipType.Green, ChipType.Blue, ChipType.Yellow, ChipType.Purple };
		}
	}

	public ChipStoreBase ChipStore {
		set {
			m_ChipStore = value;
		}
	}

	public bool Small { get; set; }
	public bool InStore { 
		get; 
		set;
	}

	public bool Invisible {
		get {
			return m_Invisible;
		}
		set {
			m_Invisible = value;
			// Requires a Renderer on the same object.
			GetComponent<Renderer>().enabled = !m_Invisible;
		}
	}

	public Animation Animation {
		get {
			if (m_Animation == null)
				m_Animation = GetComponent<Animation>();
			return m_Animation;
		}
	}

	// methods

	void Start() {
		Wins = 0;
		m_OriginalPos = transform.position;
	}

	public void EnableShadow(bool _Enable) {
		if (m_ShadowEnabled == _Enable) {
			return;
		}

		if (!_Enable) {
			if (Shadow != null) {
				Shadow.gameObject.SetActive(false);
			}
			m_ShadowEnabled = false;
		} else {
			// The shadow is created on first enable and only toggled after that.
			if (Shadow == null) {
				MakeShadow();
			}
			Shadow.gameObject.SetActive(true);
			m_ShadowEnabled = true;
		}
	}

	public void Enable(bool _Enable) {
		var invalidate = m_Enabled != _Enable;
		m_Enabled = _Enable;
		// Disabling also hides the renderer; enabling reactivates the object but leaves Invisible
		// as it was.
		if (!m_Enabled) {
			Invisible = true;
			gameObject.SetActive(false);
		} else {
			gameObject.SetActive(true);
		}
		if (m_Cell != null && invalidate)
			m_Cell.Invalidate();
	}

	public void Utilize() {
		// Unity's overloaded equality makes a destroyed chip compare equal to null here.
		if (this == null) {
			Print.LogError("Try to utilize null chip");
			return;
		}

		if (InStore) {
			Print.LogError("Chip is in store already");
			return;
		}

		// Detaches from the cell first so the cell's lists and stack drop the chip before the
		// store receives it.
		if (m_Cell != null)
			m_Cell.RemoveChip(this);
		m_ChipStore.UtilizeChip(this);
	}

	public void Remove() {
		if (m_Cell != null)
			m_Cell.RemoveChip(this);
		if (Label != null) {
			DestroyImmediate(Label);
		}
		DestroyImmediate(this.gameObject);
	}

	public void SetPos(Vector3 _Pos) {
		transform.position = _Pos;
		// The original position supplies y and z for DoUpdate.
		m_OriginalPos = _Pos;
	}

	public void DoUpdate() {
		if (InStore) {
			return;
		}

		if (BindToTheCell) {
			var distance = Mathf.Abs(m_Cell.m_EnlargedPos.x - m_Cell.m_SmallPos.x);
			var phase = m_Cell.m_EnlargePhase;
			// Uses the same x formula as Cell.UpdateStack, so chips and stack stay aligned during
			// the enlarge animation.
			var newCellPos = m_Cell.m_SmallPos + new Vector3(distance * phase, 0.0f, 0.0f);
			if (transform.position.x != newCellPos.x) {
				transform.position = new Vector3(newCellPos.x, m_OriginalPos.y,
					m_OriginalPos.z);
			}
		}
	}

	public void SetDefaultLabelPos() {
		if (Label != null && !LabelDisabled) {
			var t = Label.transform;
			t.localPosition = m_LabelUp;
		}
	}

	public void UpdateLabelPos() {
		if (InStore) {
			return;
		}

		if (Label != null && !LabelDisabled) {
			var r = transform.rotation;
			var t = Label.transform;
			// Work is done only when the chip's rotation changed since the last call.
			if (r != m_LastRotation) {
				var labelDir = GUICamera.transform.position - transform.position;
				var locDir = transform.forward;
				// The label goes on the upper face when the chip's forward axis points toward the
				// camera, on the lower face otherwise.
				if (Vector3.Dot(locDir, labelDir) > 0) {
					t.localPosition = m_LabelUp;
				} else {
					t.localPosition = m_LabelDown;
				}

				var curLocForw = t.forward;
				if (Vector3.Dot(curLocForw, labelDir) > 0) {
					var euler = t.localEulerAngles;
					// Yaw is flipped to its distance from 180: 0 becomes 180, 180 becomes 0, 270
					// becomes 90.
					var newEuler = new Vector3(euler.x, Mathf.Abs(euler.y - 180), euler.z);
					if (t.localEulerAngles != newEuler) {
						t.localEulerAngles = new Vector3(euler.x, Mathf.Abs(euler.y - 180), euler.z);
					}
				}

				m_LastRotation = r;
			}
		}
	}

	public void SetText(double _Value) {
		SetText(Utility.CashToCompactString(_Value));
	}

	public void SetText(string _Text) {
		// Assumes a Label with a TextMesh; the text is wrapped in a rich-text white colour tag.
		Label.GetComponent<TextMesh>().text = string.Format("<color={0}>{1}</color>", "white", _Text);
	}

	public void SetLabelRotation(Quaternion _Quaternion) {
		Label.transform.rotation = _Quaternion;
	}

	void MakeShadow() {
		if (Shadow != null) {
			Shadow.gameObject.SetActive(true);
			return;
		}
		var shadow = (GameObject)Instantiate(m_ChipStore.ChipShadow,
		                                     transform.position + new Vector3(0, 0.02f, 0),
		                                     m_ChipStore.ChipShadow.transform.rotation);
		shadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		Shadow = shadow;
		Shadow.transform.parent = transform;
		// Parenting plus a zero local position replaces the 0.02 spawn offset, so the shadow sits
		// at the chip's origin.
		Shadow.transform.localPosition = Vector3.zero;
		Shadow.transform.localRotation = Quaternion.identity;
	}
}
