using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One chip column of the dealer's tray: where its chips lie and the tray's material.
/// </summary>
public class BlackjackDealerTray
{
	#region Public

	/// <summary>The column's index on the tray.</summary>
	public int TrayNum { get; set; }

	/// <summary>The material the tray is drawn with.</summary>
	public Material TrayMaterial { get; set; }

	/// <summary>The chip positions, bottom first.</summary>
	public List<Vector3> TrayPos { get; set; }

	/// <summary>The chip rotations, bottom first.</summary>
	public List<Quaternion> TrayRot { get; set; }

	/// <summary>The chips lying in the column now.</summary>
	public List<Chip> Chips { get { return m_Chips; } }

	/// <summary>The place of the next chip (the last one when the column is full).</summary>
	public Vector3 NextPos
	{
		get
		{
			if (TrayPos == null || TrayPos.Count == 0)
				return Vector3.zero;
			return TrayPos[Mathf.Min(m_Chips.Count, TrayPos.Count - 1)];
		}
	}

	#endregion

	#region Fields

	private readonly List<Chip> m_Chips = new List<Chip>();

	#endregion
}
