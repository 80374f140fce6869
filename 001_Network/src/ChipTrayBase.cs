using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's chip tray on a scene table: a row of chips that shows the player's money in the
/// table's denominations. Bets take chips out (RemoveChip), wins put them back (AddChipInTheEnd),
/// Refresh lays the row out again from the player's money. Each table says how its chips and stacks
/// are made and how many the tray holds.
/// </summary>
public abstract class ChipTrayBase : MonoBehaviour, IChipFrom, IChipTray
{
	#region Fields
	/// <summary>The chips in the tray, first laid first.</summary>
	protected List<Chip> m_Chips = new List<Chip>();
	/// <summary>Where the first chip lies.</summary>
	protected Transform m_TrayPos;
	/// <summary>The stacks that stand for chips past the limit (optimised flow).</summary>
	protected List<ChipCreatorManager.ChipStack> m_Stacks = new List<ChipCreatorManager.ChipStack>();
	/// <summary>Distance between two chips of the row.</summary>
	protected Vector3 m_ChipStep = new Vector3(0.0f, 0.0f, -0.045f);
	private float m_Alpha = 1f;
	private bool m_Inited;
	#endregion

	#region Properties
	/// <summary>The chips in the tray.</summary>
	public List<Chip> Chips { get { return m_Chips; } }
	/// <summary>The tray's opacity, 0 after FadeOut.</summary>
	public float Alpha { get { return m_Alpha; } }
	#endregion

	#region Lifecycle
	void Awake()
	{
		DoAwake();
	}

	/// <summary>Called on Awake.</summary>
	protected virtual void DoAwake()
	{
	}

	/// <summary>Finds the tray position (a child "TrayPos", made when the scene has none).</summary>
	protected void DoInit()
	{
		if (m_Inited)
			return;
		m_Inited = true;
		Transform pos = transform.FindChild("TrayPos");
		if (pos == null)
		{
			GameObject go = new GameObject("TrayPos");
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			pos = go.transform;
		}
		m_TrayPos = pos;
	}
	#endregion

	#region Table specific
	public abstract Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Blue);
	public abstract Quaternion GetInputRot();
	public abstract Vector3 GetNextPos();
	/// <summary>Adjusts the label of a chip laid in the tray.</summary>
	protected virtual void SetupTrayChipLabel(Chip _Chip) { }
	/// <summary>Makes a chip for the tray.</summary>
	protected abstract Chip CrtChip(ChipType _ChipType, PlayerBase _Player);
	/// <summary>True when chips past the limit are drawn as stacks instead of single chips.</summary>
	protected virtual bool UseOptimizedFlow() { return false; }
	/// <summary>How many chips the tray shows when _Chip is the one added.</summary>
	protected virtual int ChipsLimit(Chip _Chip) { return ChipsLimit(); }
	/// <summary>How many chips the tray shows.</summary>
	protected abstract int ChipsLimit();
	/// <summary>Where chips enter the tray.</summary>
	protected virtual Transform InputPosTransform() { return m_TrayPos; }
	/// <summary>The denominations of the tray's chips.</summary>
	protected abstract IChipInfoProvider ChipInfo();
	/// <summary>The tilt clips played on chips laid in the tray.</summary>
	protected virtual AnimationClip[] GetClips() { return new AnimationClip[0]; }
	/// <summary>Gives a stack back.</summary>
	protected abstract void UtilizeStack(ChipCreatorManager.ChipStack _Stack);
	/// <summary>Makes a stack.</summary>
	protected abstract ChipCreatorManager.ChipStack CrtStack(Vector3 _Pos);
	/// <summary>Places a chip just added.</summary>
	protected virtual void SetupAddedChipTransform(Chip _NewChip) { StraightChipAdding(_NewChip); }
	/// <summary>Re-places the chips after the one at _Index was removed.</summary>
	protected virtual void SetupRemovedChip(int _Index) { StraightChipRemoving(_Index); }
	#endregion

	#region Methods
	/// <summary>Lays the tray out again from _Player's money: the fewest chips of the denominations, at most the limit.</summary>
	public void Refresh(PlayerBase _Player)
	{
		DoInit();
		Clear();
		m_Alpha = 1f;
		if (_Player == null)
			return;
		IChipInfoProvider info = ChipInfo();
		List<ChipType> types = ChipMath.ChangeChips(info, (long)_Player.Money, false, ChipsLimit());
		foreach (ChipType type in types)
			AddChipInTheEnd(_Player, type, false, false);
	}

	/// <summary>Adds a chip of _ChipType at the end of the row; past the limit the first chips go.</summary>
	public void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation, bool _Refresh)
	{
		DoInit();
		if (_ChipType == ChipType.Unknown)
			return;
		Chip chip = CrtChip(_ChipType, _Player);
		if (chip == null)
			return;
		chip.transform.parent = transform;
		m_Chips.Add(chip);
		SetupAddedChipTransform(chip);
		if (chip.Label != null)
			SetupTrayChipLabel(chip);
		int limit = ChipsLimit(chip);
		while (limit > 0 && m_Chips.Count > limit)
		{
			Chip first = m_Chips[0];
			m_Chips.RemoveAt(0);
			if (first != null)
				first.Utilize();
			SetupRemovedChip(0);
		}
		if (_Refresh && _Player != null)
			Refresh(_Player);
	}

	/// <summary>Takes the last chip of _Type out of the row (the last chip when none has that type).</summary>
	public void RemoveChip(PlayerBase _Player, ChipType _Type)
	{
		int index = -1;
		for (int i = m_Chips.Count - 1; i >= 0; --i)
			if (m_Chips[i] != null && m_Chips[i].Type == _Type)
			{
				index = i;
				break;
			}
		if (index < 0)
			index = m_Chips.Count - 1;
		if (index < 0)
			return;
		Chip chip = m_Chips[index];
		m_Chips.RemoveAt(index);
		if (chip != null)
			chip.Utilize();
		SetupRemovedChip(index);
	}

	/// <summary>Empties the tray.</summary>
	public void Clear()
	{
		foreach (Chip chip in m_Chips)
			if (chip != null && !chip.InStore)
				chip.Utilize();
		m_Chips.Clear();
		foreach (ChipCreatorManager.ChipStack stack in m_Stacks)
			UtilizeStack(stack);
		m_Stacks.Clear();
	}

	/// <summary>Hides the tray (the player left or stood up).</summary>
	public void FadeOut()
	{
		m_Alpha = 0f;
		Clear();
	}

	/// <summary>Lays _NewChip at the end of the row, one step after the chip before it.</summary>
	protected void StraightChipAdding(Chip _NewChip)
	{
		Vector3 start = m_TrayPos != null ? m_TrayPos.position : transform.position;
		int index = m_Chips.IndexOf(_NewChip);
		if (index < 0)
			index = m_Chips.Count;
		_NewChip.SetPos(start + m_ChipStep * index);
		_NewChip.transform.rotation = GetInputRot();
	}

	/// <summary>Moves the chips from _Index on one step back, closing the gap.</summary>
	protected void StraightChipRemoving(int _Index)
	{
		Vector3 start = m_TrayPos != null ? m_TrayPos.position : transform.position;
		for (int i = Mathf.Max(0, _Index); i < m_Chips.Count; ++i)
			if (m_Chips[i] != null)
				m_Chips[i].SetPos(start + m_ChipStep * i);
	}
	#endregion
}
