using UnityEngine;

/// <summary>
/// The art of one state of a style (normal, hover, active, focused): the sprite name or web image
/// request, how it is scaled and reflected, and the colour mask.
/// </summary>
public class UIStyleState
{
	/// <summary>The sprite name in the atlases (empty: no art).</summary>
	public string ImageName = string.Empty;

	/// <summary>A web image to show instead of a sprite.</summary>
	public ImageRequest SpriteRequest = null;

	/// <summary>How the sprite fills the rect.</summary>
	public UIScaleMode ScaleMode = UIScaleMode.StretchToFill;

	/// <summary>How the sprite is mirrored.</summary>
	public UIReflectType ReflectType = UIReflectType.None;

	/// <summary>Multiplied into the node colour.</summary>
	public Color ColorMask = Color.white;

	/// <summary>The size of the sprite in points (blank art: what the skin says, else one point square).</summary>
	public UISize SpriteSize = new UISize(1f, 1f);

	/// <summary>The text colour in this state (null: the style's).</summary>
	public Color? TextColor = null;

	public UIStyleState() { }

	public UIStyleState(UIStyleState _Source)
	{
		if (_Source == null) return;
		ImageName = _Source.ImageName;
		SpriteRequest = _Source.SpriteRequest;
		ScaleMode = _Source.ScaleMode;
		ReflectType = _Source.ReflectType;
		ColorMask = _Source.ColorMask;
		SpriteSize = _Source.SpriteSize;
		TextColor = _Source.TextColor;
	}

	/// <summary>The scale of the sprite art (1: one sprite pixel per point).</summary>
	public float Scale() { return 1f; }
}
