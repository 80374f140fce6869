/*
 * Models one betting spot on a roulette table: it holds the chips placed on it, shows them as chip
 * stacks with labels and a shadow, and computes payouts. Each cell type maps to one bit of a
 * 64-bit mask (enum value minus one), stored as the hash by Init or Start and used for win tests
 * and reverse lookup. AddChip, RemoveChip and the Show and Hide methods mark the cell invalid and
 * re-check which stacks should exist; LateUpdate then repositions chips, refreshes labels and
 * shadow, and pushes counts, colours and position to the stacks. Positions slide along x between a
 * small and an enlarged layout by m_EnlargePhase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Pairs a bet amount with the cell it was placed on.
/// </summary>
public struct BetInfo {
	public double Amount;
	public Cell Cell;

	public BetInfo(double _Amount, Cell _Cell) {
		this.Amount = _Amount;
		this.Cell = _Cell;
	}

}

[AddComponentMenu("Scripts/Common/Cell")]
public class Cell : MonoBehaviour {
	public CellType[] m_Types;
	public int m_Priority;
	private ulong m_Hash;
	private Roulette m_Roulette;
	private GameObject m_Shadow;
	private GameObject m_GeneralLabel;
	private GameObject m_OwnLabel;
	private BetMinMax m_BetMinMax;
	public GameObject m_TapView;

	public ChipCreatorManager.ChipStack ChipStack { get; set; }

	/// <summary>
	/// Endpoints recorded by RecordEnlargedPos; an m_EnlargePhase of 0 means the small position and
	/// 1 the enlarged one.
	/// </summary>
	public Vector3 m_EnlargedPos;
	public Vector3 m_SmallPos;
	public float m_EnlargePhase;
	private float m_PrevPhase;
	private Vector3 m_PrevPos;

	// fields

	private bool m_Invalid = true;
	/// <summary>
	/// Set by the stack-size checks so the next UpdateStack pushes attributes even when nothing
	/// moved.
	/// </summary>
	private bool m_StackChanged = true;
	/// <summary>
	/// All chips on the cell; m_OwnChips holds those owned by the current account and is updated
	/// alongside it by AddChip, RemoveChip and Clear.
	/// </summary>
	private List<Chip> m_Chips = new List<Chip>();
	private List<Chip> m_OwnChips = new List<Chip>();
	private bool m_GeneralChipsShow = true;
	private bool m_OwnChipsShow = false;
	private float m_GeneralStackPhase = 1f;
	private float m_OwnStackPhase = 1f;

	private ChipCreatorManager.ChipStack m_Stack;
	private ChipCreatorManager.ChipStack m_OwnStack;

	// properties

	public BetMinMax BetMinMax {
		get { return m_BetMinMax; }
	}

	public int Priority {
		get {
			return m_Priority;
		}
	}

	public ulong Hash {
		get {
			return m_Hash;
		}
	}

	public long Cost {
		get {
			long cost = 0;
			foreach (Chip chip in m_Chips)
				if (chip != null)
					cost += chip.Cost;
			return cost;
		}
	}

	/// <summary>
	/// Height index for the next chip: counts own chips while the own view is shown, otherwise all
	/// chips.
	/// </summary>
	public int NextChipPlaceIndex {
		get {
			if (m_OwnChipsShow)
				return m_OwnChips == null ? 0 : m_OwnChips.Count;
			return m_Chips == null ? 0 : m_Chips.Count;
		}
	}

	public List<Chip> Chips {
		get {
			return m_Chips;
		}
	}

	public CellType[] Types {
		get { return m_Types; }
	}

	// methods

	void Start() {
		m_Hash = GetHashForCellTypes(m_Types);
	}

	void LateUpdate() {
		// Records whether the cell was already invalid before this frame's phase check; a phase
		// change alone repositions chips and stacks but does not rebuild labels or shadow.
		var temp = !m_Invalid;

		if (m_EnlargePhase != m_PrevPhase) {
			m_Invalid = true;
			m_PrevPhase = m_EnlargePhase;
		}

		if (m_Invalid) {
			UpdateChipPos();
			CheckStackSize();
		}

		// Called every frame; UpdateStack returns early unless something moved or changed.
		UpdateStack();

		if (m_Invalid) {
			if (!temp) {
				InvalidateLabel();
				InvalidateShadow();
			}
			m_Invalid = false;
		}
	}

	public void FadeGeneralStack(float _Phase) {
		m_GeneralStackPhase = _Phase;

		// ShowGeneralChips creates the stack only when the cell holds chips, so it can still be
		// null below.
		if (m_Stack == null)
			ShowGeneralChips();

		if (m_Stack != null)
			m_Stack.Fade(m_GeneralStackPhase);
	}

	public void FadeOwnStack(float _Phase) {
		m_OwnStackPhase = _Phase;

		if (m_OwnStack == null)
			ShowOwnChips();

		if (m_OwnStack != null)
			m_OwnStack.Fade(m_OwnStackPhase);
	}

	/// <summary>
	/// On first use, creates a stack at height 0 from the scene's chip store and marks the cell
	/// invalid; the stored fade phase is reapplied on every call.
	/// </summary>
	public void InitStack() {
		if (m_Stack == null) {
			m_Stack = FindObjectOfType<Roulette>().ChipStore.CreateStack(transform.position);
			m_Stack.SetHeight(0);
			Invalidate();
		}

		m_Stack.Fade(m_GeneralStackPhase);
	}

	public void InitOwnStack() {
		if (m_OwnStack == null) {
			m_OwnStack = FindObjectOfType<Roulette>().ChipStore.CreateOwnStack(transform.position);
			m_OwnStack.SetHeight(0);
			Invalidate();
		}

		m_OwnStack.Fade(m_OwnStackPhase);
	}

	public void Invalidate() {
		m_Invalid = true;
	}

	public void RecordEnlargedPos(bool _Enlarged) {
		if (_Enlarged)
			m_EnlargedPos = transform.position;
		else
			m_SmallPos = transform.position;
	}

	public void Init(Roulette _Roulette, CellType[] _Types, int _Priority, BetMinMax _BetMinMax) {
		m_Roulette = _Roulette;
		m_Types = _Types;
		m_Hash = GetHashForCellTypes(_Types);
		m_Priority = _Priority;
		m_BetMinMax = _BetMinMax;
	}

	public List<Chip> GetActiveChips() {
		List<Chip> activeChips = new List<Chip>();

		foreach (Chip chip in m_Chips) {
			if (chip == null)
				continue;

			if (!chip.IsEnabled)
				continue;

			activeChips.Add(chip);
		}

		return activeChips;
	}

	public List<Chip> GetChipsByOwner(ulong _PlayerID) {
		var chips = new List<Chip>();

		foreach (var chip in m_Chips) {
			if (chip == null || chip.Owner == null)
				continue;

			if (chip.Owner.Info.ID == _PlayerID)
				chips.Add(chip);
		}

		return chips;
	}

	public List<Chip> GetChipsByOwner(PlayerRoulette _Player) {
		return GetChipsByOwner(_Player.Info.ID);
	}

	public void HideGeneralChips() {
		m_GeneralChipsShow = false;
		UtilizeGeneralStack();
		Invalidate();
	}

	public void ShowGeneralChips() {
		m_GeneralChipsShow = true;
		CheckGeneralStackSize();
		Invalidate();
	}

	public void HideOwnChips() {
		m_OwnChipsShow = false;
		UtilizeOwnStack();
		Invalidate();
	}

	public void ShowOwnChips() {
		m_OwnChipsShow = true;
		CheckOwnStackSize();
		Invalidate();
	}

	public void AddChip(Chip _Chip) {
		if (_Chip == null)
			return;
		_Chip.Cell = this;
		_Chip.SetPos(
			new Vector3(transform.position.x, ChipAnimatorBase.GetBaseY() + NextChipPlaceIndex * 0.04f, transform.position.z));
		m_Chips.Add(_Chip);
		// The chip's Owner is read here, so it must be set; chips of the current account also go
		// into m_OwnChips.
		if (_Chip.Owner.Info.ID == Account.instance.ID)
			m_OwnChips.Add(_Chip);
		// The chip itself is hidden; the cell's stack draws it instead.
		_Chip.Invisible = true;
		Invalidate();
		CheckStackSize();
	}
	
	public void RemoveChip(Chip _Chip) {
		if (m_Chips.Remove(_Chip)) {
			m_OwnChips.Remove(_Chip);
			_Chip.Cell = null;
			// Remaining chips are restacked from 0.01 above the cell, 0.04 apart, with up to 0.005
			// of random jitter in x and z.
			for (int i = 0; i < m_Chips.Count; i++)
				m_Chips[i].transform.position =
					transform.position + new Vector3(UnityEngine.Random.Range(-0.005f, 0.005f), 0.01f + i * 0.04f,
						UnityEngine.Random.Range(-0.005f, 0.005f));
		}
		Invalidate();
		CheckStackSize();
	}

	public void Clear() {
		// Chip.Remove calls RemoveChip, which drops the chip from m_Chips, so each pass shrinks
		// the list and every chip is destroyed.
		while (m_Chips.Count != 0)
			m_Chips[0].Remove();
		m_Chips.Clear();
		m_OwnChips.Clear();
		CheckStackSize();
	}

	public double CountWin(double _Cost, CellType _WinCellType) {
		if (Types == null || Types.Length == 0)
			return 0.0;

		// Integer payout multiple from the number of covered types: 1 type gives 35, 2 give 17, 4
		// give 8, 12 give 2, 18 give 1; the win returned is cost times this multiple, without the
		// stake.
		int k = (36 - Types.Length) / Types.Length;
		var WinMask = 1ul << (Cell.TypeToInt(_WinCellType));

		// The bet wins when the winning type's bit is set in this cell's hash.
		if ((WinMask & Hash) != 0) {
			return _Cost * k;
		}
		return 0.0;
	}

	public static CellType StringToType(string _Type) {
		if (_Type == "00")
			return CellType.Number00;

		int number = 0;
		if (int.TryParse(_Type, out number))
			return IntToType(number);

		return CellType.Unknown;
	}

	public static string TypeToString(CellType _Type) {
		if (_Type == CellType.Number00)
			return "00";
		else
			return (((int)_Type) - 1).ToString();
	}

	public static int TypeToInt(CellType _Type) {
		return ((int)_Type) - 1;
	}

	public static CellType IntToType(int _Number) {
		// Numbers 0 to 37 map to enum values 1 to 38; any other number gives Unknown.
		if (_Number >= 0 && _Number <= 37)
			return (CellType)(1 + _Number);
		return CellType.Unknown;
	}

	public static ulong GetHashForCellTypes(params CellType[] _Types) {
		ulong hash = 0;
		foreach (var type in _Types) {
			// The shift count is masked to 0 to 63, the bit range of a ulong.
			hash |= (ulong)(((ulong)1) << (TypeToInt(type) & 0x3F));
		}
		return hash;
	}

	public static CellType[] GetCellTypesByHash(ulong _Hash) {
		List<CellType> list = new List<CellType>();
		// Only bits 0 to 37 are read back, the range that IntToType accepts.
		for (int i = 0; i <= 37; i++) {
			ulong mask = ((ulong)1) << i;
			if ((_Hash & mask) != 0) {
				list.Add(IntToType(i));
			}
		}
		return list.ToArray();
	}

	public static CellColor GetCellColor(CellType _Type) {
		switch (_Type) {
		case CellType.Number1:
		case CellType.Number3:
		case CellType.Number5:
		case CellType.Number7:
		case CellType.Number9:
		case CellType.Number12:
		case CellType.Number14:
		case CellType.Number16:
		case CellType.Number18:
		case CellType.Number19:
		case CellType.Number21:
		case CellType.Number23:
		case CellType.Number25:
		case CellType.Number27:
		case CellType.Number30:
		case CellType.Number32:
		case CellType.Number34:
		case CellType.Number36:
			return CellColor.Red;
		case CellType.Number0:
		case CellType.Number00:
			return CellColor.Green;
		case CellType.Unknown:
			return CellColor.Unknown;
		default:
			return CellColor.Black;
		}
	}

	public bool ThereAreOnlyOwnChips() {
		// True when every chip has an owner with the current account's ID, and also when the cell
		// is empty.
		return m_Chips.Find(_Obj => _Obj.Owner == null || _Obj.Owner.Info.ID != Account.instance.ID) == null;
	}

	private Chip GetBotChip() {
		foreach (var chip in m_Chips) {
			if (chip != null && chip.IsEnabled)
				return chip;
		}
		return null;
	}

	private void UpdateStack() {
		if (m_Stack == null && m_OwnStack == null)
			return;

		// Stacks are laid out again when the cell moved, while the enlarge phase is between 0 and
		// 1, or after a stack-size check.
		if (transform.position != m_PrevPos || (m_EnlargePhase != 0 && m_EnlargePhase != 1) || m_StackChanged) {
			if (transform.position != m_PrevPos) {
				m_PrevPos = transform.position;
			}

			m_StackChanged = false;

			var distance = Mathf.Abs(m_EnlargedPos.x - m_SmallPos.x);
			var phase = m_EnlargePhase;
			// x moves from the small position by the layout distance times the phase: small x 1,
			// enlarged x 3 and phase 0.5 give x 2.
			var pos = m_SmallPos + new Vector3(distance * phase, 0.0f, 0.0f);

			if (m_Stack != null) {
				List<Chip> list = new List<Chip>();
				// The general stack lists other players' chips first, then the current account's
				// chips from m_OwnChips.
				list.AddRange(m_Chips.FindAll(_Chip => _Chip != null && _Chip.Owner.Info.ID != Account.instance.ID));
				list.AddRange(m_OwnChips);
				m_Stack.SetAttribs(pos.x, pos.z, list.Count,
					m_Stack.ChipsToColors(list.ToArray()));
			}

			if (m_OwnStack != null) {
				m_OwnStack.SetAttribs(pos.x, pos.z, m_OwnChips.Count,
					m_OwnStack.ChipsToColors(m_OwnChips.ToArray()));
			}

			if (m_Shadow != null)
				m_Shadow.transform.position = pos;
		}
	}

	private void CheckStackSize() {
		CheckGeneralStackSize();
		CheckOwnStackSize();
	}

	private void CheckGeneralStackSize() {
		// The general stack exists only while the cell has chips and general chips are shown;
		// otherwise it is handed back to the chip store.
		if (m_Chips.Count > 0 && m_GeneralChipsShow)
			InitStack();
		else
			UtilizeGeneralStack();

		m_StackChanged = true;
	}

	private void CheckOwnStackSize() {
		// Counts by scanning m_Chips for the account's ID rather than by reading m_OwnChips.
		var ownChips = GetChipsByOwner(Account.instance.ID);
		if (ownChips.Count > 0 && m_OwnChipsShow)
			InitOwnStack();
		else
			UtilizeOwnStack();

		m_StackChanged = true;
	}

	private void UtilizeOwnStack() {
		if (m_OwnStack != null) {
			// Hands the stack back to the chip store and destroys its label along with it.
			m_Roulette.ChipStore.UtilizeOwnCellStack(m_OwnStack);
			m_OwnStack = null;

			if (m_OwnLabel != null) {
				DestroyImmediate(m_OwnLabel);
			}
		}
	}

	private void UtilizeGeneralStack() {
		if (m_Stack != null) {
			m_Roulette.ChipStore.UtilizeCellStack(m_Stack);
			m_Stack = null;

			if (m_GeneralLabel != null) {
				DestroyImmediate(m_GeneralLabel);
			}
		}
	}

	private void InvalidateLabel() {
		InvalidateGeneralLabel();
		InvalidateOwnLabel();
	}

	private void InvalidateGeneralLabel() {
		var chips = Chips;
		if (m_GeneralLabel == null) {
			// The store builds a label object for these chips the first time; after that only its
			// text is replaced.
			m_GeneralLabel = m_Roulette.ChipStore.GetLabel(chips);
		} else {
			m_GeneralLabel.GetComponent<TextMesh>().text = m_Roulette.ChipStore.GetTextForStackLabel(chips);
		}

		// A label is kept only while its stack exists; otherwise it is destroyed at once.
		if (m_GeneralLabel != null) {
			if (m_Stack != null) {
				if (m_Stack != null)
					m_Stack.Label = m_GeneralLabel;
			} else {
				DestroyImmediate(m_GeneralLabel);
			}
		}
	}

	private void InvalidateOwnLabel() {
		var chips = GetChipsByOwner(Account.instance.ID);
		if (m_OwnLabel == null) {
			m_OwnLabel = m_Roulette.ChipStore.GetLabel(chips);
		} else {
			m_OwnLabel.GetComponent<TextMesh>().text = m_Roulette.ChipStore.GetTextForStackLabel(chips);
		}

		if (m_OwnLabel != null) {
			if (m_OwnStack != null) {
				if (m_OwnStack != null)
					m_OwnStack.Label = m_OwnLabel;
			} else {
				DestroyImmediate(m_OwnLabel);
			}
		}
	}

	private void InvalidateShadow() {
		// The shadow follows the general stack if there is one, otherwise the own stack, and
		// exists only while that stack has height.
		var stack = m_Stack != null ? m_Stack : m_OwnStack;
		if (stack != null && stack.Height > 0) {
			if (m_Shadow == null) {
				m_Shadow =
					(GameObject)
						Instantiate(m_Roulette.ChipStore.ChipShadow,
							transform.position + new Vector3(0, 0.01f, 0),
							m_Roulette.ChipStore.ChipShadow.transform.rotation);
				// Render queue 3001 is set on the shared material, so it applies to every object
				// that uses that material.
				m_Shadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
				m_Shadow.name = "CellShadow";
			}
			m_Shadow.transform.parent = m_Roulette.ChipStore.transform;
			// Only x and z follow the stack; the shadow keeps its spawn height, 0.01 above the
			// cell.
			m_Shadow.transform.position = new Vector3(stack.Position.x, m_Shadow.transform.position.y, stack.Position.z);
		} else if (m_Shadow != null) {
			DestroyImmediate(m_Shadow);
		}
	}

	private void UpdateChipPos() {
		// Keeps m_PrevPhase in step with the current phase, then lets each chip recompute its x
		// from the cell.
		m_PrevPhase = m_EnlargePhase;
		foreach (var chip in m_Chips) {
			if (chip != null) {
				chip.DoUpdate();
			}
		}
	}
}
