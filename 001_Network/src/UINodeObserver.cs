using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A holder that others observe: when it is destroyed each observer is told
/// (INodeObservable.OnDestroyObserver). Dialogs tied to a table or to the account's dialog holder
/// use it; a node converts to the observer on its object.
/// </summary>
[AddComponentMenu("UI/Node Observer")]
public class UINodeObserver : MonoBehaviour
{
	private readonly List<object> m_Observers = new List<object>();

	/// <summary>Makes a node of that type under the holder (a root when there is no holder).</summary>
	public static T Create<T>(UINodeObserver _Holder, string _ID) where T : UINode
	{
		return UITools.CreateObject<T>(_Holder, _ID);
	}

	/// <summary>The observer component on the node's object (added on first use).</summary>
	public static implicit operator UINodeObserver(UINode _Node)
	{
		if (ExtensionUINode.IsNULL(_Node)) return null;
		UINodeObserver observer = _Node.GetComponent<UINodeObserver>();
		if (observer == null) observer = _Node.gameObject.AddComponent<UINodeObserver>();
		return observer;
	}

	/// <summary>The node on the holder's object, if any.</summary>
	public UINode Node { get { return GetComponent<UINode>(); } }

	/// <summary>Starts telling the observer when the holder goes.</summary>
	public void Observe(object _Observer)
	{
		if (_Observer != null && !m_Observers.Contains(_Observer)) m_Observers.Add(_Observer);
	}

	/// <summary>Stops telling the observer.</summary>
	public void Unobserve(object _Observer)
	{
		m_Observers.Remove(_Observer);
	}

	private void OnDestroy()
	{
		object[] observers = m_Observers.ToArray();
		m_Observers.Clear();
		// The observers are INodeObservable (Interfaces.cs): told through OnDestroyObserver.
		foreach (object o in observers)
		{
			System.Reflection.MethodInfo m = o.GetType().GetMethod("OnDestroyObserver", System.Type.EmptyTypes);
			if (m != null) m.Invoke(o, null);
		}
	}
}
