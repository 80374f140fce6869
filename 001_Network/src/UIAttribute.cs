using System;
using UnityEngine;

/// <summary>
/// A property enabled on a node (its Root) and, when recursive, on the node's subtree: clipping,
/// colour, forced sprite suffix, moving, scale, scratching. The type ids are set by
/// UIAttributePrebuild.Init (they start at the same values).
/// </summary>
public abstract class UIAttribute
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private UINode m_Root;

	#endregion
	// -------------------------------------------------------------------------
	#region Construct
	// -------------------------------------------------------------------------

	protected UIAttribute(UINode _Root)
	{
		m_Root = _Root;
	}

	/// <summary>Makes the attribute of that type id for the node (null for an unknown id).</summary>
	public static UIAttribute Instantiate(int _TypeID, UINode _Root)
	{
		Type type;
		if (!UIAttributePrebuild.CachedTypes.TryGetValue(_TypeID, out type))
		{
			// The ids may not be the prebuilt keys; find the type whose ID matches.
			type = null;
			foreach (Type t in UIAttributePrebuild.CachedTypes.Values)
			{
				if (IDOf(t) == _TypeID) { type = t; break; }
			}
			if (type == null) return null;
		}
		return (UIAttribute)Activator.CreateInstance(type, new object[] { _Root });
	}

	private static int IDOf(Type _Type)
	{
		System.Reflection.FieldInfo field = _Type.GetField("ID", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
		return field == null ? -1 : (int)field.GetValue(null);
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Properties
	// -------------------------------------------------------------------------

	/// <summary>The node the attribute was enabled on.</summary>
	public UINode Root
	{
		get { return m_Root; }
		set { m_Root = value; }
	}

	/// <summary>The attribute reaches the subtree of its root.</summary>
	public bool Recursive { get; set; }

	/// <summary>The attribute always reaches the subtree (colour-like attributes).</summary>
	public virtual bool Inherited { get { return false; } }

	/// <summary>The type id of the attribute (its class's static ID).</summary>
	public abstract int TypeID { get; }

	#endregion
}
