using UnityEngine;

/// <summary>
/// Helpers called as extensions of 3D vectors.
/// </summary>
public static class ExtensionVector3
{
	/// <summary>The vector with x and y taken from _XY and its own z kept.</summary>
	public static Vector3 SetXY(this Vector3 _Vector, Vector3 _XY)
	{
		return new Vector3(_XY.x, _XY.y, _Vector.z);
	}
}
