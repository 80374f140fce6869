using UnityEngine;

/// <summary>
/// Margins in float points (left, right, top, bottom), the UI's own RectOffset.
/// </summary>
public class RectOffs
{
	public float left;
	public float right;
	public float top;
	public float bottom;

	public RectOffs() { }

	public RectOffs(float _Left, float _Right, float _Top, float _Bottom)
	{
		left = _Left;
		right = _Right;
		top = _Top;
		bottom = _Bottom;
	}

	/// <summary>left + right.</summary>
	public float horizontal { get { return left + right; } }

	/// <summary>top + bottom.</summary>
	public float vertical { get { return top + bottom; } }

	/// <summary>The rect grown by the margins.</summary>
	public Rect Add(Rect _Rect) { return new Rect(_Rect.x - left, _Rect.y - top, _Rect.width + left + right, _Rect.height + top + bottom); }

	/// <summary>The rect shrunk by the margins.</summary>
	public Rect Remove(Rect _Rect) { return new Rect(_Rect.x + left, _Rect.y + top, _Rect.width - left - right, _Rect.height - top - bottom); }

	/// <summary>The margins that hold both these and the other ones (the larger of each side).</summary>
	public RectOffs EnlargeAround(RectOffs _Other)
	{
		if (_Other == null) return new RectOffs(left, right, top, bottom);
		return new RectOffs(Mathf.Max(left, _Other.left), Mathf.Max(right, _Other.right), Mathf.Max(top, _Other.top), Mathf.Max(bottom, _Other.bottom));
	}

	public static implicit operator RectOffs(RectOffset _Offset)
	{
		return _Offset == null ? null : new RectOffs(_Offset.left, _Offset.right, _Offset.top, _Offset.bottom);
	}

	public override string ToString() { return string.Format("RectOffs (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom); }
}
