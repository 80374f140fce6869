using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a 3D object of a table scene (a history page, the dots, the voice buttons) take taps like
/// a UI button: the table's tap handling finds the enabled objects here and forwards the hover,
/// the tap and swipes, by message name, to the receiver (the object itself when none is set).
/// A disabled object takes nothing, which is how the scene scripts switch a button off.
/// </summary>
[AddComponentMenu("GUI/Scripts/Collision Object")]
public class CollisionObject : MonoBehaviour
{
	#region Fields

	private static readonly List<CollisionObject> m_Enabled = new List<CollisionObject>();

	/// <summary>The object whose scripts get the messages (null: this object).</summary>
	public GameObject m_Receiver = null;
	public string m_OverMethod = "OverButton";
	public string m_OutMethod = "OutButton";
	public string m_ProcessMethod = "ProcessButton";
	public string m_SwipeMethod = "Swipe";

	private bool m_Over;

	#endregion

	#region Properties

	/// <summary>The objects that take taps now.</summary>
	public static List<CollisionObject> EnabledObjects
	{
		get { return m_Enabled; }
	}

	/// <summary>The pointer is over the object.</summary>
	public bool IsOver
	{
		get { return m_Over; }
	}

	#endregion

	#region Unity

	void OnEnable()
	{
		if (!m_Enabled.Contains(this))
			m_Enabled.Add(this);
	}

	void OnDisable()
	{
		m_Enabled.Remove(this);
		if (m_Over)
		{
			// A button switched off under the pointer loses its hover.
			m_Over = false;
			Send(m_OutMethod, null);
		}
	}

	#endregion

	#region Events

	/// <summary>The pointer came over the object.</summary>
	public void Over(UIEvent _Event)
	{
		if (!enabled || m_Over)
			return;
		m_Over = true;
		Send(m_OverMethod, _Event);
	}

	/// <summary>The pointer left the object.</summary>
	public void Out(UIEvent _Event)
	{
		if (!m_Over)
			return;
		m_Over = false;
		Send(m_OutMethod, _Event);
	}

	/// <summary>The object was tapped.</summary>
	public void Process(UIEvent _Event)
	{
		if (!enabled)
			return;
		Send(m_ProcessMethod, _Event);
	}

	/// <summary>The object was swiped in _Direction.</summary>
	public void Swipe(Vector2 _Direction)
	{
		if (!enabled)
			return;
		GameObject receiver = m_Receiver != null ? m_Receiver : gameObject;
		if (!string.IsNullOrEmpty(m_SwipeMethod))
			receiver.SendMessage(m_SwipeMethod, _Direction);
	}

	private void Send(string _Method, UIEvent _Event)
	{
		if (string.IsNullOrEmpty(_Method))
			return;
		GameObject receiver = m_Receiver != null ? m_Receiver : gameObject;
		receiver.SendMessage(_Method, _Event);
	}

	#endregion
}
