using UnityEngine;

/// <summary>
/// Helpers called as extensions of rects.
/// </summary>
public static class ExtensionRect
{
	/// <summary>The top left corner (x, y).</summary>
	public static Vector2 GetMin(this Rect _Rect) { return new Vector2(_Rect.xMin, _Rect.yMin); }

	/// <summary>The bottom right corner (xMax, yMax).</summary>
	public static Vector2 GetMax(this Rect _Rect) { return new Vector2(_Rect.xMax, _Rect.yMax); }

	/// <summary>The rect as (x, y, width, height), e.g. for a shader's rect property.</summary>
	public static Vector4 ToVector4(this Rect _Rect) { return new Vector4(_Rect.x, _Rect.y, _Rect.width, _Rect.height); }

	/// <summary>The size (width, height).</summary>
	public static Vector2 GetSize(this Rect _Rect) { return new Vector2(_Rect.width, _Rect.height); }

	/// <summary>1 / size on each axis, 0 where the size is 0.</summary>
	public static Vector2 GetSafeInvSize(this Rect _Rect)
	{
		return new Vector2(_Rect.width == 0f ? 0f : 1f / _Rect.width, _Rect.height == 0f ? 0f : 1f / _Rect.height);
	}

	/// <summary>The middle of the top edge (center.x, yMin): where a hint arrow points at a button.</summary>
	public static Vector2 GetTopCenterPoint(this Rect _Rect) { return new Vector2(_Rect.center.x, _Rect.yMin); }

	/// <summary>The same rect moved by _Y along y (negative moves it up).</summary>
	public static Rect AddY(this Rect _Rect, float _Y)
	{
		return new Rect(_Rect.x, _Rect.y + _Y, _Rect.width, _Rect.height);
	}
}
