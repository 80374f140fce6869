using UnityEngine;

/// <summary>
/// The button of the roulette history that flips through its statistics views: it shows the view
/// shown now (GUIHistory calls SetType on each switch) and a tap asks the history for the next one.
/// </summary>
[AddComponentMenu("GUI/Scripts/Statistic Button")]
public class GUIStatisticButton : MonoBehaviour
{
	#region Fields

	/// <summary>The history whose view the button flips (found in the parents when not set).</summary>
	public GUIHistory m_History = null;

	/// <summary>The material of each view, by GUIHistory.ViewType (optional).</summary>
	public Material[] m_TypeMaterials = null;

	private GUIHistory.ViewType m_Type = GUIHistory.ViewType.Normal;

	#endregion

	#region Properties

	/// <summary>The view the button shows.</summary>
	public GUIHistory.ViewType Type
	{
		get { return m_Type; }
	}

	#endregion

	#region Methods

	/// <summary>Shows _Type: its material if the button has one for it.</summary>
	public void SetType(GUIHistory.ViewType _Type)
	{
		m_Type = _Type;
		int index = (int)_Type;
		Renderer view = GetComponent<Renderer>();
		if (view != null && m_TypeMaterials != null && index < m_TypeMaterials.Length && m_TypeMaterials[index] != null)
			view.sharedMaterial = m_TypeMaterials[index];
	}

	/// <summary>A tap (sent by the CollisionObject of the button) switches the history to its next view.</summary>
	public void ProcessButton(UIEvent _Event)
	{
		GUIHistory history = m_History != null ? m_History : GetComponentInParent<GUIHistory>();
		if (history != null)
			history.ChangeType();
	}

	public void OverButton(UIEvent _Event) { }

	public void OutButton(UIEvent _Event) { }

	#endregion
}
