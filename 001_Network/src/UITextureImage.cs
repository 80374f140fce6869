using UnityEngine;

/// <summary>
/// A node that shows a whole texture (a screenshot or a blurred background) instead of an atlas
/// sprite: one quad in the rect the scale mode gives (stretched, fitted inside, or filling and
/// cropped), drawn with the "UI/Blend" shader.
/// </summary>
public class UITextureImage : UINode
{
	#region Fields

	private Texture m_Texture;
	private UIScaleMode m_ScaleMode = UIScaleMode.StretchToFill;
	private MeshFilter m_MeshFilter;
	private MeshRenderer m_MeshRenderer;
	private Material m_Material;
	private Rect m_DrawRect;

	#endregion

	#region Create

	public static UITextureImage Create(UINode _Group, string _ID, Rect _Rect, Texture _Texture, UIScaleMode _ScaleMode)
	{
		UITextureImage image = UITools.CreateObject<UITextureImage>(_Group, _ID);
		image.Create(_Rect, _Texture, _ScaleMode);
		return image;
	}

	public void Create(Rect _Rect, Texture _Texture, UIScaleMode _ScaleMode)
	{
		m_ScaleMode = _ScaleMode;
		m_Texture = _Texture;
		base.Create(_Rect);
		UpdateMesh();
	}

	#endregion

	#region Properties

	/// <summary>The texture shown; setting it redraws.</summary>
	public Texture Texture
	{
		get { return m_Texture; }
		set { m_Texture = value; UpdateMesh(); }
	}

	/// <summary>How the texture fits the rect.</summary>
	public UIScaleMode ScaleMode
	{
		get { return m_ScaleMode; }
		set { m_ScaleMode = value; UpdateMesh(); }
	}

	/// <summary>The rect the texture is drawn in (local coordinates).</summary>
	public Rect DrawRect { get { return m_DrawRect; } }

	/// <summary>The texture's size, for the screen print.</summary>
	public override string DisplayText
	{
		get { return m_Texture != null ? "[texture " + m_Texture.width + "x" + m_Texture.height + "]" : "[no texture]"; }
	}

	#endregion

	#region Drawing

	/// <summary>The rect a texture of that size takes in _Rect with the scale mode.</summary>
	public static Rect FitRect(Rect _Rect, float _Width, float _Height, UIScaleMode _ScaleMode)
	{
		if (_Width <= 0f || _Height <= 0f || _Rect.width <= 0f || _Rect.height <= 0f)
			return _Rect;
		float sx = _Rect.width / _Width;
		float sy = _Rect.height / _Height;
		float scale;
		switch (_ScaleMode)
		{
			case UIScaleMode.ScaleToFit:
				scale = Mathf.Min(sx, sy);
				break;
			case UIScaleMode.ScaleToFill:
			case UIScaleMode.ScaleToFillCrop:
				scale = Mathf.Max(sx, sy);
				break;
			default:
				return _Rect;
		}
		float w = _Width * scale;
		float h = _Height * scale;
		return new Rect(_Rect.x + (_Rect.width - w) * 0.5f, _Rect.y + (_Rect.height - h) * 0.5f, w, h);
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		UpdateMesh();
	}

	private void UpdateMesh()
	{
		Rect rect = RectInLCS;
		m_DrawRect = m_Texture != null ? FitRect(rect, m_Texture.width, m_Texture.height, m_ScaleMode) : rect;
		// A filled and cropped texture shows only the part inside the rect.
		Rect uv = new Rect(0f, 0f, 1f, 1f);
		if (m_DrawRect.width > rect.width || m_DrawRect.height > rect.height)
		{
			uv = new Rect((rect.x - m_DrawRect.x) / m_DrawRect.width, (rect.y - m_DrawRect.y) / m_DrawRect.height, rect.width / m_DrawRect.width, rect.height / m_DrawRect.height);
			m_DrawRect = rect;
		}
		if (m_MeshFilter == null) m_MeshFilter = gameObject.GetComponent<MeshFilter>();
		if (m_MeshFilter == null) m_MeshFilter = gameObject.AddComponent<MeshFilter>();
		if (m_MeshRenderer == null) m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
		if (m_MeshRenderer == null) m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
		if (m_MeshFilter.sharedMesh == null) m_MeshFilter.sharedMesh = new Mesh();
		Mesh mesh = m_MeshFilter.sharedMesh;
		mesh.Clear();
		mesh.vertices = new Vector3[]
		{
			new Vector3(m_DrawRect.xMin, m_DrawRect.yMin, 0f), new Vector3(m_DrawRect.xMax, m_DrawRect.yMin, 0f),
			new Vector3(m_DrawRect.xMin, m_DrawRect.yMax, 0f), new Vector3(m_DrawRect.xMax, m_DrawRect.yMax, 0f)
		};
		mesh.uv = new Vector2[]
		{
			new Vector2(uv.xMin, uv.yMax), new Vector2(uv.xMax, uv.yMax),
			new Vector2(uv.xMin, uv.yMin), new Vector2(uv.xMax, uv.yMin)
		};
		mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
		if (m_Material == null)
			m_Material = new Material(Shader.Find("UI/Blend"));
		m_Material.mainTexture = m_Texture;
		m_MeshRenderer.sharedMaterial = m_Material;
		m_MeshRenderer.enabled = m_Texture != null;
	}

	protected override void DoDestroy()
	{
		if (m_Material != null)
			Object.Destroy(m_Material);
		m_Material = null;
		base.DoDestroy();
	}

	#endregion
}
