using System;
using UnityEngine;

/// <summary>
/// One sprite of a runtime atlas: its name, where it was packed (page and pixel rect), the scale
/// and pixel size of its source image, and how it is used. Images link to the sprite and count it
/// as enabled and on screen; these counters give its priority, which decides whether the atlas
/// loads it at once (on screen) and which sprites a defragmentation may drop (no longer linked).
/// Valid is true once its pixels are in a page; each change is reported through OnValidChanged.
/// </summary>
[Serializable]
public class UIAtlasRect
{
	#region Types

	/// <summary>How much a sprite is needed, from the least (nobody links to it) to the most.</summary>
	public enum Priority
	{
		/// <summary>Nobody links to it: it may be dropped.</summary>
		Delete = 0,
		/// <summary>Linked by an image that is disabled.</summary>
		Linked = 1,
		/// <summary>Linked by an enabled image that is off screen.</summary>
		Enabled = 2,
		/// <summary>Shown on screen.</summary>
		OnScreen = 3
	}

	#endregion

	#region Fields

	private string m_Name;
	private UIScaleMode m_ScaleMode;
	private bool m_Valid = false;
	private bool m_Loaded = false;
	private float m_Scale = 1f;
	private UISize m_PixelSize = new UISize(0f, 0f);
	private TextureFormat m_Format = TextureFormat.RGBA32;
	private UISuffixSet m_SuffixSet = UISuffixSet.None;
	private UIRuntimeAtlas.Page m_Atlas = null;
	private Rect m_Rect = new Rect(0f, 0f, 0f, 0f);
	private int m_LinkCounter = 0;
	private int m_EnabledCounter = 0;
	private int m_OnScreenCounter = 0;

	/// <summary>Called with the sprite each time Valid is set to true (its pixels may have moved) or becomes false.</summary>
	public event Action<UIAtlasRect> OnValidChanged;

	/// <summary>Called with the sprite when its priority changes.</summary>
	public event Action<UIAtlasRect> OnPriorityChanged;

	#endregion

	#region Construction

	public UIAtlasRect(string _Name, UIScaleMode _ScaleMode)
	{
		m_Name = _Name;
		m_ScaleMode = _ScaleMode;
	}

	#endregion

	#region Properties

	/// <summary>The key of the sprite in its atlas.</summary>
	public string Name { get { return m_Name; } }

	/// <summary>How images scale the sprite.</summary>
	public UIScaleMode ScaleMode { get { return m_ScaleMode; } set { m_ScaleMode = value; } }

	/// <summary>The sprite's pixels are in a page. Setting true reports the change even if it was
	/// true already, since the sprite may have been packed anew.</summary>
	public bool Valid
	{
		get { return m_Valid; }
		set
		{
			bool changed = m_Valid != value;
			m_Valid = value;
			if (!value)
				m_Atlas = null;
			if ((changed || value) && OnValidChanged != null)
				OnValidChanged(this);
		}
	}

	/// <summary>The source image has been loaded (successfully or not).</summary>
	public bool Loaded { get { return m_Loaded; } set { m_Loaded = value; } }

	/// <summary>Source pixels per sprite pixel (2 for a retina source shown at full scale).</summary>
	public float Scale { get { return m_Scale; } set { m_Scale = value; } }

	/// <summary>The size of the packed image in pixels.</summary>
	public UISize PixelSize { get { return m_PixelSize; } set { m_PixelSize = value; } }

	/// <summary>The format of the source (RGB24 marks an opaque image).</summary>
	public TextureFormat Format { get { return m_Format; } set { m_Format = value; } }

	/// <summary>The suffix set the source was found with.</summary>
	public UISuffixSet SuffixSet { get { return m_SuffixSet; } set { m_SuffixSet = value ?? UISuffixSet.None; } }

	/// <summary>The page holding the pixels (null while not valid).</summary>
	public UIRuntimeAtlas.Page Atlas { get { return m_Atlas; } }

	/// <summary>The pixel rect in the page.</summary>
	public Rect Rect { get { return m_Rect; } }

	/// <summary>The rect in the page's texture coordinates (0..1).</summary>
	public Rect UVs { get { return GetUV(null); } }

	/// <summary>The number of images linked to the sprite.</summary>
	public int LinkCounter
	{
		get { return m_LinkCounter; }
		set { Priority before = GetPriority(); m_LinkCounter = Mathf.Max(0, value); NotifyPriority(before); }
	}

	/// <summary>The number of enabled images showing the sprite.</summary>
	public int EnabledCounter
	{
		get { return m_EnabledCounter; }
		set { Priority before = GetPriority(); m_EnabledCounter = Mathf.Max(0, value); NotifyPriority(before); }
	}

	/// <summary>The number of images showing the sprite on screen.</summary>
	public int OnScreenCounter
	{
		get { return m_OnScreenCounter; }
		set { Priority before = GetPriority(); m_OnScreenCounter = Mathf.Max(0, value); NotifyPriority(before); }
	}

	#endregion

	#region Public

	/// <summary>How much the sprite is needed now.</summary>
	public Priority GetPriority()
	{
		if (m_OnScreenCounter > 0)
			return Priority.OnScreen;
		if (m_EnabledCounter > 0)
			return Priority.Enabled;
		if (m_LinkCounter > 0)
			return Priority.Linked;
		return Priority.Delete;
	}

	/// <summary>
	/// The pixel rect in the page, grown by _Overflow (pixels of the sprite, so multiplied by its
	/// scale) on each side.
	/// </summary>
	public Rect GetPixelRect(RectOffset _Overflow)
	{
		if (_Overflow == null)
			return m_Rect;
		return new Rect(m_Rect.x - _Overflow.left * m_Scale, m_Rect.y - _Overflow.bottom * m_Scale,
			m_Rect.width + _Overflow.horizontal * m_Scale, m_Rect.height + _Overflow.vertical * m_Scale);
	}

	/// <summary>The pixel rect grown by _Overflow, in the page's texture coordinates (0..1; an
	/// empty rect while the sprite has no page).</summary>
	public Rect GetUV(RectOffset _Overflow)
	{
		if (m_Atlas == null || m_Atlas.Width <= 0 || m_Atlas.Height <= 0)
			return new Rect(0f, 0f, 0f, 0f);
		Rect pixels = GetPixelRect(_Overflow);
		return new Rect(pixels.x / m_Atlas.Width, pixels.y / m_Atlas.Height, pixels.width / m_Atlas.Width, pixels.height / m_Atlas.Height);
	}

	/// <summary>Places the sprite in a page at _Rect and makes it valid (called by the atlas).</summary>
	public void SetPacked(UIRuntimeAtlas.Page _Page, Rect _Rect)
	{
		m_Atlas = _Page;
		m_Rect = _Rect;
		Valid = _Page != null;
	}

	public override string ToString()
	{
		return string.Format("{0} ({1}, {2}, {3})", m_Name, m_Valid ? "valid" : "not valid", GetPriority(), m_Rect);
	}

	#endregion

	#region Private

	private void NotifyPriority(Priority _Before)
	{
		if (GetPriority() != _Before && OnPriorityChanged != null)
			OnPriorityChanged(this);
	}

	#endregion
}
