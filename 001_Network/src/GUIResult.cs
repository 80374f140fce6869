using System;
using UnityEngine;

/// <summary>
/// The result banner of a roulette spin (number and colour), shown between the ball's stop and the
/// payouts.
/// </summary>
public class GUIResult : MonoBehaviour
{
	#region Fields
	private bool m_Visible;
	private CellType m_Result = CellType.Unknown;
	#endregion

	#region Properties
	/// <summary>True while the banner shows.</summary>
	public bool Visible { get { return m_Visible; } }
	/// <summary>The number shown.</summary>
	public CellType Result { get { return m_Result; } set { m_Result = value; } }
	/// <summary>The text of the banner: the number and its colour.</summary>
	public string Text
	{
		get { return m_Result == CellType.Unknown ? string.Empty : Cell.TypeToString(m_Result) + " " + Cell.GetCellColor(m_Result); }
	}
	#endregion

	#region Methods
	/// <summary>Shows the banner with the table's result.</summary>
	public void Show()
	{
		Roulette roulette = FindObjectOfType<Roulette>();
		if (roulette != null)
			m_Result = roulette.Result;
		m_Visible = true;
		gameObject.SetActive(true);
	}

	/// <summary>Hides the banner.</summary>
	public void Hide()
	{
		m_Visible = false;
	}
	#endregion
}
