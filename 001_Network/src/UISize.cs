using UnityEngine;

/// <summary>
/// A width and a height (dialog and content sizes).
/// </summary>
public struct UISize
{
	public float width;
	public float height;

	public UISize(float _Width, float _Height)
	{
		width = _Width;
		height = _Height;
	}

	/// <summary>No size.</summary>
	public static UISize Zero { get { return new UISize(0f, 0f); } }

	public static implicit operator Vector2(UISize _Size) { return new Vector2(_Size.width, _Size.height); }

	public override string ToString() { return string.Format("({0}, {1})", width, height); }
}
