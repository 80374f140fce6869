using UnityEngine;

/// <summary>
/// Null tests that also count removed nodes as null, and other helpers called as extensions of nodes.
/// </summary>
public static class ExtensionUINode
{
	/// <summary>Null, destroyed, or a node being removed.</summary>
	public static bool IsNULL(this Object _Object)
	{
		if (_Object == null) return true;
		UINode node = _Object as UINode;
		return node != null && node.IsNeedToBeNULL();
	}

	/// <summary>Neither null, destroyed, nor a node being removed.</summary>
	public static bool IsNotNULL(this Object _Object)
	{
		return !IsNULL(_Object);
	}

	/// <summary>Both are the same live object, or both are null.</summary>
	public static bool IsEqual(this Object _Left, Object _Right)
	{
		bool leftNull = IsNULL(_Left);
		bool rightNull = IsNULL(_Right);
		if (leftNull || rightNull) return leftNull && rightNull;
		return ReferenceEquals(_Left, _Right);
	}

	/// <summary>Not IsEqual.</summary>
	public static bool IsNotEqual(this Object _Left, Object _Right)
	{
		return !IsEqual(_Left, _Right);
	}

	/// <summary>The node's images are forced to the VIP art (a VIP suffix attribute reaches it).</summary>
	public static bool HasVipSuffix(this UINode _Node)
	{
		if (IsNULL(_Node)) return false;
		UIAttributeForceSuffix attribute = _Node.GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
		return attribute != null && (attribute.Suffix & UISuffix.VIP) != 0;
	}
}
