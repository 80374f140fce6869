using UnityEngine;

/// <summary>
/// How a button looks while hovered or pressed (an appearing hover image, darkening, glow).
/// Only the kind is kept: there is no drawing.
/// </summary>
public class UIButtonHoverModificator
{
	private readonly string m_Name;
	private readonly UIHoverMask m_Mask;
	private readonly Color m_HoverColor;

	public UIButtonHoverModificator(string _Name, UIHoverMask _Mask, Color _HoverColor)
	{
		m_Name = _Name;
		m_Mask = _Mask;
		m_HoverColor = _HoverColor;
	}

	/// <summary>The hover image fades in above the content.</summary>
	public static readonly UIButtonHoverModificator AppearingEffect = new UIButtonHoverModificator("AppearingEffect", UIHoverMask.Alpha, Color.white);
	/// <summary>The hover image fades in below the text.</summary>
	public static readonly UIButtonHoverModificator BelowTextAppearingEffect = new UIButtonHoverModificator("BelowTextAppearingEffect", UIHoverMask.Alpha, Color.white);
	/// <summary>The button darkens.</summary>
	public static readonly UIButtonHoverModificator DarkeningEffect = new UIButtonHoverModificator("DarkeningEffect", UIHoverMask.Color, new Color(0.7f, 0.7f, 0.7f, 1f));
	/// <summary>The button's colour darkens.</summary>
	public static readonly UIButtonHoverModificator DarkenColor = new UIButtonHoverModificator("DarkenColor", UIHoverMask.Color, new Color(0.7f, 0.7f, 0.7f, 1f));
	/// <summary>The hover image darkens.</summary>
	public static readonly UIButtonHoverModificator DarkeningEffectForHoverImage = new UIButtonHoverModificator("DarkeningEffectForHoverImage", UIHoverMask.All, new Color(0.7f, 0.7f, 0.7f, 1f));
	/// <summary>The button glows.</summary>
	public static readonly UIButtonHoverModificator GlowEffect = new UIButtonHoverModificator("GlowEffect", UIHoverMask.Alpha, Color.white);

	/// <summary>The name of the effect.</summary>
	public string Name { get { return m_Name; } }

	/// <summary>What the effect changes.</summary>
	public UIHoverMask Mask { get { return m_Mask; } }

	/// <summary>The colour multiplied in while hovered (darkening effects).</summary>
	public Color HoverColor { get { return m_HoverColor; } }

	public override string ToString() { return m_Name; }
}
