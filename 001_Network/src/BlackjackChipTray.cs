using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A seat's chip tray on the blackjack table: chips taken for a bet come from it and won chips
/// go back to it. It keeps how many chips of each kind lie in it and where the next one goes.
/// </summary>
public class BlackjackChipTray : MonoBehaviour, IChipTray, IChipFrom
{
	#region Constants

	/// <summary>The gap between two chips lying side by side.</summary>
	public const float CHIP_STEP = 0.045f;

	#endregion

	#region Fields

	private readonly List<ChipType> m_Chips = new List<ChipType>();

	#endregion

	#region Public

	/// <summary>The chips lying in the tray, in order.</summary>
	public List<ChipType> Chips { get { return m_Chips; } }

	public Vector3 GetNextPos()
	{
		return transform.position + transform.right * (CHIP_STEP * m_Chips.Count);
	}

	public void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation, bool _Refresh)
	{
		m_Chips.Add(_ChipType);
	}

	public void RemoveChip(PlayerBase _Player, ChipType _Type)
	{
		int index = m_Chips.LastIndexOf(_Type);
		if (index >= 0)
			m_Chips.RemoveAt(index);
		else if (m_Chips.Count > 0)
			m_Chips.RemoveAt(m_Chips.Count - 1);
	}

	/// <summary>Where a chip of _ChipType leaves the tray (its column, or the tray's end).</summary>
	public Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
	{
		int index = _ChipType == ChipType.Unknown ? -1 : m_Chips.LastIndexOf(_ChipType);
		if (index < 0)
			return GetNextPos();
		return transform.position + transform.right * (CHIP_STEP * index);
	}

	public Quaternion GetInputRot()
	{
		return transform.rotation;
	}

	/// <summary>Empties the tray.</summary>
	public void Clear()
	{
		m_Chips.Clear();
	}

	#endregion
}
