using UnityEngine;

/// <summary>
/// Helpers called as extensions of 2D vectors.
/// </summary>
public static class ExtensionVector2
{
	/// <summary>The vector as a 3D one at depth _Z: (x, y, _Z).</summary>
	public static Vector3 ToVector3(this Vector2 _Vector, float _Z)
	{
		return new Vector3(_Vector.x, _Vector.y, _Z);
	}
}
