using UnityEngine;

/// <summary>
/// The picture of a notification (an icon, an avatar or a rank badge): the image over a
/// background plate that shades from a start to an end colour, the image itself shaded from its
/// own start to end colour, with an optional drop shadow (colour, offset and size relative to the
/// background rect). The plate, shadow and rounding are drawn by the notification shader; here
/// they are kept as settings and the image is a child node.
/// </summary>
public class UINotificationImage : UINode
{
	#region Fields

	private UIImage m_Image;
	private Rect m_BackgroundRect;
	private Color m_ImageStartColor;
	private Color m_ImageEndColor;
	private Color m_BackgroundStartColor;
	private Color m_BackgroundEndColor;
	private Color m_ShadowColor;
	private Vector2 m_ShadowOffset;
	private float m_ShadowSize;
	private bool m_Rounded;
	private bool m_HasShadow;
	private bool m_HasBackground;

	#endregion

	#region Create

	public static UINotificationImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, Rect _BackgroundRect,
		Color32 _ImageStartColor, Color32 _ImageEndColor, Color _BackgroundStartColor, Color _BackgroundEndColor,
		Color32 _ShadowColor, Vector2 _ShadowOffset, float _ShadowSize, bool _Rounded, bool _HasShadow, bool _HasBackground)
	{
		UINotificationImage image = UITools.CreateObject<UINotificationImage>(_Group, _ID);
		image.m_BackgroundRect = _BackgroundRect;
		image.m_ImageStartColor = _ImageStartColor;
		image.m_ImageEndColor = _ImageEndColor;
		image.m_BackgroundStartColor = _BackgroundStartColor;
		image.m_BackgroundEndColor = _BackgroundEndColor;
		image.m_ShadowColor = _ShadowColor;
		image.m_ShadowOffset = _ShadowOffset;
		image.m_ShadowSize = _ShadowSize;
		image.m_Rounded = _Rounded;
		image.m_HasShadow = _HasShadow;
		image.m_HasBackground = _HasBackground;
		image.Create(_Rect);
		image.m_Image = UIImage.Create(image, "image", image.RectInLCS, _Style ?? UIStyle.none);
		image.m_Image.Color = _ImageStartColor;
		return image;
	}

	#endregion

	#region Properties

	/// <summary>The image node.</summary>
	public UIImage Image { get { return m_Image; } }
	/// <summary>The rect of the background plate.</summary>
	public Rect BackgroundRect { get { return m_BackgroundRect; } }
	/// <summary>The image's colour at its top.</summary>
	public Color ImageStartColor { get { return m_ImageStartColor; } }
	/// <summary>The image's colour at its bottom.</summary>
	public Color ImageEndColor { get { return m_ImageEndColor; } }
	/// <summary>The plate's colour at its top.</summary>
	public Color BackgroundStartColor { get { return m_BackgroundStartColor; } }
	/// <summary>The plate's colour at its bottom.</summary>
	public Color BackgroundEndColor { get { return m_BackgroundEndColor; } }
	/// <summary>The shadow's colour.</summary>
	public Color ShadowColor { get { return m_ShadowColor; } }
	/// <summary>The shadow's offset, relative to the plate's size.</summary>
	public Vector2 ShadowOffset { get { return m_ShadowOffset; } }
	/// <summary>The shadow's blur, relative to the plate's size.</summary>
	public float ShadowSize { get { return m_ShadowSize; } }
	/// <summary>The plate has rounded corners.</summary>
	public bool Rounded { get { return m_Rounded; } }
	/// <summary>A shadow is drawn.</summary>
	public bool HasShadow { get { return m_HasShadow; } }
	/// <summary>The plate is drawn.</summary>
	public bool HasBackground { get { return m_HasBackground; } }

	#endregion
}
