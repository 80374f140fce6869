using System;
using UnityEngine;

/// <summary>
/// The chip slots of one dealer tray column (blackjack): where each chip of the column lies.
/// </summary>
[Serializable]
public class TrayChips
{
	#region Nested types
	/// <summary>One slot: position and rotation of a chip in the tray.</summary>
	[Serializable]
	public class TrayChip
	{
		public Vector3 Position;
		public Quaternion Rotation = Quaternion.identity;

		public TrayChip() { }
		public TrayChip(Vector3 _Position, Quaternion _Rotation) { Position = _Position; Rotation = _Rotation; }
	}
	#endregion

	#region Fields
	/// <summary>The slots, from the bottom of the column up.</summary>
	public TrayChip[] Chips = new TrayChip[0];
	#endregion

	#region Methods
	/// <summary>A column of _Count slots from _Base, each _Step above the last.</summary>
	public static TrayChips CreateColumn(Vector3 _Base, Vector3 _Step, int _Count, Quaternion _Rotation)
	{
		TrayChips tray = new TrayChips();
		tray.Chips = new TrayChip[Mathf.Max(_Count, 0)];
		for (int i = 0; i < tray.Chips.Length; ++i)
			tray.Chips[i] = new TrayChip(_Base + _Step * i, _Rotation);
		return tray;
	}
	#endregion
}
