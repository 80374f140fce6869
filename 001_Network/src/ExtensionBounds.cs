/*
 * Reports whether a Bounds has strictly positive size on all three axes.
 */
using UnityEngine;

public static class ExtensionBounds
{
	public static bool IsValid(this Bounds _Bounds)
	{
		return _Bounds.size.x > 0f && _Bounds.size.y > 0f && _Bounds.size.z > 0f;
	}
}
