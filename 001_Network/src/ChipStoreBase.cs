using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pool of chips a table shows: creates chip objects of a type for a player (placeholder
/// art: an object with a renderer and a label), takes them back (UtilizeChip) for reuse, and makes
/// the value labels of stacks. Each table's store sets up its own stack managers in InitStacks.
/// </summary>
public abstract class ChipStoreBase : MonoBehaviour
{
	#region Fields
	/// <summary>Material of bet stacks.</summary>
	[SerializeField] protected Material m_StackMaterial;
	/// <summary>Material of single chips.</summary>
	[SerializeField] protected Material m_ChipMaterial;
	/// <summary>Mesh of bet stacks.</summary>
	[SerializeField] protected Mesh m_StackMesh;
	/// <summary>Mesh of tray stacks, built from m_TrayStackPrefab.</summary>
	[SerializeField] protected Mesh m_TrayStackMesh;
	/// <summary>Material of tray stacks.</summary>
	[SerializeField] protected Material m_TrayStackMaterial;
	/// <summary>The art's tray stack mesh.</summary>
	[SerializeField] protected Mesh m_TrayStackPrefab;
	/// <summary>The shadow object cloned under chips.</summary>
	[SerializeField] protected GameObject m_ChipShadow;
	/// <summary>The character size of chip labels before GetCharacterSize adjusts it.</summary>
	[SerializeField] protected float m_BaseCharacterSize = 0.1f;

	protected IChipInfoProvider m_ChipInfoProvider;
	private Stack<Chip> m_FreeChips = new Stack<Chip>();
	private List<Chip> m_AllChips = new List<Chip>();
	private bool m_Inited;
	#endregion

	#region Properties
	/// <summary>The shadow object cloned under chips (a blank placeholder when the art has none).</summary>
	public GameObject ChipShadow
	{
		get
		{
			if (m_ChipShadow == null)
			{
				m_ChipShadow = new GameObject("ChipShadow");
				m_ChipShadow.transform.parent = transform;
				MeshRenderer r = m_ChipShadow.AddComponent<MeshRenderer>();
				r.sharedMaterial = new Material((Shader)null);
				m_ChipShadow.SetActive(false);
			}
			return m_ChipShadow;
		}
	}

	/// <summary>The denominations the chips take their costs from.</summary>
	public IChipInfoProvider ChipInfoProvider { get { return m_ChipInfoProvider; } }

	/// <summary>Chips made and not destroyed, in the store or on the table.</summary>
	public int ChipCount { get { return m_AllChips.Count; } }
	#endregion

	#region Lifecycle
	protected virtual void OnDestroy()
	{
		DoDestroy();
	}

	/// <summary>Drops every chip of the store.</summary>
	protected virtual void DoDestroy()
	{
		foreach (Chip chip in m_AllChips)
			if (chip != null)
				Destroy(chip.gameObject);
		m_AllChips.Clear();
		m_FreeChips.Clear();
	}
	#endregion

	#region Methods
	/// <summary>Binds the store to the table's denominations and builds the stack managers.</summary>
	public virtual void Init(IChipInfoProvider _ChipInfoProvider)
	{
		m_ChipInfoProvider = _ChipInfoProvider;
		if (!m_Inited)
		{
			m_Inited = true;
			InitStacks();
		}
	}

	/// <summary>Makes the placeholder art the stack managers need when the scene gave none.</summary>
	protected virtual void InitStacks()
	{
		if (m_StackMaterial == null) m_StackMaterial = new Material((Shader)null);
		if (m_ChipMaterial == null) m_ChipMaterial = new Material((Shader)null);
		if (m_TrayStackMaterial == null) m_TrayStackMaterial = new Material((Shader)null);
		if (m_StackMesh == null) m_StackMesh = new Mesh();
		if (m_TrayStackMesh == null) m_TrayStackMesh = new Mesh();
		if (m_TrayStackPrefab == null) m_TrayStackPrefab = new Mesh();
	}

	/// <summary>The label character size for labels of up to _MaxLen characters.</summary>
	protected virtual float GetCharacterSize(int _MaxLen, float _BaseCharacterSize)
	{
		return _BaseCharacterSize;
	}

	/// <summary>
	/// A chip of _Type for _Owner, costing the type's denomination. _Tray marks a chip that lies in a
	/// tray (smaller label). The chip comes from the store's free chips when there are some.
	/// </summary>
	public Chip CreateChip(PlayerBase _Owner, ChipType _Type, bool _Tray)
	{
		Chip chip = null;
		while (m_FreeChips.Count > 0 && chip == null)
			chip = m_FreeChips.Pop();
		if (chip == null)
		{
			GameObject go = new GameObject("Chip");
			go.transform.parent = transform;
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			r.sharedMaterial = m_ChipMaterial;
			go.AddComponent<Animation>();
			chip = go.AddComponent<Chip>();
			chip.ChipStore = this;

			GameObject label = new GameObject("Label");
			label.transform.parent = go.transform;
			label.transform.localPosition = Vector3.zero;
			TextMesh text = label.AddComponent<TextMesh>();
			text.characterSize = GetCharacterSize(m_ChipInfoProvider != null ? m_ChipInfoProvider.GetMaxChipNominalTextLength() : 3, m_BaseCharacterSize);
			label.AddComponent<MeshRenderer>();
			chip.Label = label;
			m_AllChips.Add(chip);
		}
		chip.gameObject.SetActive(true);
		chip.InStore = false;
		chip.Type = _Type;
		chip.Owner = _Owner;
		chip.Small = _Tray;
		chip.Wins = 0;
		chip.Payout = 0;
		chip.FakeCost = 0;
		long cost = m_ChipInfoProvider != null ? m_ChipInfoProvider.GetChipCostByType(_Type) : 0;
		chip.OriginCost = cost;
		chip.Cost = cost;
		if (chip.Label != null)
		{
			chip.Label.SetActive(true);
			chip.SetText(cost);
		}
		return chip;
	}

	/// <summary>Takes a chip back for reuse: it leaves its cell and owner and is hidden.</summary>
	public void UtilizeChip(Chip _Chip)
	{
		if (_Chip == null || _Chip.InStore)
			return;
		_Chip.Cell = null;
		_Chip.Owner = null;
		_Chip.InStore = true;
		_Chip.EnableShadow(false);
		_Chip.gameObject.SetActive(false);
		_Chip.transform.parent = transform;
		m_FreeChips.Push(_Chip);
	}

	/// <summary>A label object for a stack of chips, showing their total.</summary>
	public GameObject GetLabel(List<Chip> _Chips)
	{
		GameObject label = new GameObject("StackLabel");
		label.transform.parent = transform;
		TextMesh text = label.AddComponent<TextMesh>();
		text.characterSize = GetCharacterSize(m_ChipInfoProvider != null ? m_ChipInfoProvider.GetMaxChipNominalTextLength() : 3, m_BaseCharacterSize);
		label.AddComponent<MeshRenderer>();
		text.text = GetTextForStackLabel(_Chips);
		if (_Chips != null && _Chips.Count > 0 && _Chips[_Chips.Count - 1] != null)
			label.transform.position = _Chips[_Chips.Count - 1].transform.position;
		return label;
	}

	/// <summary>The text of a stack label: the chips' total in compact form (e.g. "1.5K").</summary>
	public string GetTextForStackLabel(List<Chip> _Chips)
	{
		double total = 0;
		if (_Chips != null)
			foreach (Chip chip in _Chips)
				if (chip != null)
					total += chip.Cost;
		return Utility.CashToCompactString(total);
	}
	#endregion
}
