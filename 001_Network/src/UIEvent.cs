using UnityEngine;

/// <summary>
/// One input event of the UI: a touch (down, move, up), a key or typed text (Input), a scroll. It
/// goes to the nodes that support its type, front-most first, until one uses it. Positions are in
/// world (screen point) coordinates of the UI, y down.
/// </summary>
public class UIEvent
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	/// <summary>The kind of event; Used once a node used it.</summary>
	public UIEventType Type = UIEventType.Used;

	/// <summary>The touch position in world coordinates.</summary>
	public Vector2 Position = Vector2.zero;

	/// <summary>The movement since the previous touch event (or the scroll amount).</summary>
	public Vector2 Delta = Vector2.zero;

	/// <summary>The key of an Input event (KeyCode.None for typed text).</summary>
	public KeyCode KeyCode = KeyCode.None;

	/// <summary>The text typed, for an Input event that carries text.</summary>
	public string Text = string.Empty;

	/// <summary>Where the event came from.</summary>
	public UIEventSource SourceType = UIEventSource.Mouse;

	/// <summary>The direction of a swipe.</summary>
	public UIEventDirection Direction = UIEventDirection.None;

	/// <summary>The type the event had before it was used.</summary>
	private UIEventType m_OriginalType = UIEventType.Used;

	#endregion
	// -------------------------------------------------------------------------
	#region Construct
	// -------------------------------------------------------------------------

	public UIEvent() { }

	public UIEvent(UIEventType _Type, Vector2 _Position)
	{
		Type = _Type;
		Position = _Position;
	}

	/// <summary>A key event.</summary>
	public static UIEvent Key(KeyCode _Key)
	{
		UIEvent e = new UIEvent();
		e.Type = UIEventType.Input;
		e.KeyCode = _Key;
		e.SourceType = UIEventSource.Keyboard;
		return e;
	}

	/// <summary>A typed text event.</summary>
	public static UIEvent Typed(string _Text)
	{
		UIEvent e = new UIEvent();
		e.Type = UIEventType.Input;
		e.Text = _Text ?? string.Empty;
		e.SourceType = UIEventSource.Keyboard;
		return e;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Properties
	// -------------------------------------------------------------------------

	/// <summary>The type without the Check flag.</summary>
	public UIEventType ClearType { get { return Type & ~UIEventType.Check; } }

	/// <summary>A check pass: nodes tell whether they would take the event, without acting.</summary>
	public bool IsCheck { get { return (Type & UIEventType.Check) != 0; } }

	/// <summary>A node used the event.</summary>
	public bool IsUsed { get { return Type == UIEventType.Used; } }

	/// <summary>The type the event had before it was used.</summary>
	public UIEventType OriginalType { get { return m_OriginalType == UIEventType.Used ? Type : m_OriginalType; } }

	/// <summary>Marks the event used.</summary>
	public void Use()
	{
		if (Type != UIEventType.Used) m_OriginalType = Type;
		Type = UIEventType.Used;
	}

	/// <summary>The position in the local coordinates of the transform.</summary>
	public Vector2 GetLocalPosition(Transform _Transform)
	{
		if (_Transform == null) return Position;
		Vector3 p = _Transform.InverseTransformPoint(new Vector3(Position.x, Position.y, 0f));
		return new Vector2(p.x, p.y);
	}

	/// <summary>The delta in the local coordinates of the transform (scale applied, no move).</summary>
	public Vector2 GetLocalDelta(Transform _Transform)
	{
		if (_Transform == null) return Delta;
		Vector3 a = _Transform.InverseTransformPoint(Vector3.zero);
		Vector3 b = _Transform.InverseTransformPoint(new Vector3(Delta.x, Delta.y, 0f));
		return new Vector2(b.x - a.x, b.y - a.y);
	}

	public override string ToString()
	{
		return string.Format("UIEvent({0} at {1} key {2})", OriginalType, Position, KeyCode);
	}

	#endregion
}
