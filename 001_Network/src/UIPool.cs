using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks node types whose objects may be kept for reuse (PoolTypeAttribute), and keeps free
/// objects of such types by type.
/// </summary>
public static class UIPool
{
	/// <summary>The node type may be pooled.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class PoolTypeAttribute : Attribute { }

	private static readonly Dictionary<Type, Stack<GameObject>> s_Free = new Dictionary<Type, Stack<GameObject>>();

	/// <summary>Whether the node type is marked for pooling.</summary>
	public static bool IsPooled(Type _Type)
	{
		return _Type != null && _Type.IsDefined(typeof(PoolTypeAttribute), true);
	}

	/// <summary>Number of free objects kept for the type.</summary>
	public static int FreeCount(Type _Type)
	{
		Stack<GameObject> stack;
		return s_Free.TryGetValue(_Type, out stack) ? stack.Count : 0;
	}

	/// <summary>Drops every kept object.</summary>
	public static void Clear()
	{
		foreach (Stack<GameObject> stack in s_Free.Values)
		{
			foreach (GameObject go in stack) if (go != null) UnityEngine.Object.Destroy(go);
		}
		s_Free.Clear();
	}
}
