using System;
using UnityEngine;

/// <summary>
/// The camera of a table's screen layer. Tables with a 3D scene move it between view points
/// (GUICameraRoulette, GUICameraBlackjack); listeners hear when a move starts and ends, e.g. chat
/// bubbles hide while the view changes. The poker table's camera never moves.
/// </summary>
public class GUICamera : MonoBehaviour
{
	#region Fields

	private Camera m_Camera;
	private Enum m_CurrentView;

	#endregion

	#region Events

	/// <summary>Raised when the camera starts moving to a view.</summary>
	public event Action<Enum> StartChangeView;

	/// <summary>Raised when the camera reached a view.</summary>
	public event Action<Enum> FinishChangeView;

	#endregion

	#region Properties

	/// <summary>The engine camera on the same object, if the table's scene gave it one.</summary>
	public Camera Camera { get { return m_Camera; } }

	/// <summary>The view the camera is at or moving to; null before the first move.</summary>
	public Enum CurrentView { get { return m_CurrentView; } }

	/// <summary>True while the camera moves between two views.</summary>
	public virtual bool IsStartedMove { get { return false; } }

	#endregion

	#region Life cycle

	protected virtual void Awake()
	{
		m_Camera = GetComponent<Camera>();
	}

	#endregion

	#region Methods

	/// <summary>Tells the listeners that a move to that view starts.</summary>
	protected void OnStartChangeView(Enum _View)
	{
		m_CurrentView = _View;
		if (StartChangeView != null)
			StartChangeView(_View);
	}

	/// <summary>Tells the listeners that the camera reached that view.</summary>
	protected void OnFinishChangeView(Enum _View)
	{
		m_CurrentView = _View;
		if (FinishChangeView != null)
			FinishChangeView(_View);
	}

	#endregion
}
