using UnityEngine;

/// <summary>
/// The chip places of a tray model: one TrayChips column for each tray (read by the table setup).
/// </summary>
public class TrayPositions : MonoBehaviour
{
	#region Fields

	[SerializeField]
	private TrayChips[] m_Trays = new TrayChips[0];

	#endregion

	#region Public

	/// <summary>The columns of chip places.</summary>
	public TrayChips[] Trays
	{
		get { return m_Trays; }
		set { m_Trays = value ?? new TrayChips[0]; }
	}

	#endregion
}
