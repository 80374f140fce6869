/// <summary>
/// One image waiting to be packed into a runtime atlas: the sprite key, the loaded texture, the
/// sprite it fills, and the widest the packed image may be (int.MaxValue for no limit; a narrower
/// limit shrinks the image, keeping its proportions).
/// </summary>
public class TexturePackOrder
{
	#region Fields

	private string m_Key;
	private ResourceManager.TexturePtr m_Texture;
	private UIAtlasRect m_Img;
	private int m_MaxWidth;

	#endregion

	#region Public

	public TexturePackOrder(string _Key, ResourceManager.TexturePtr _Texture, UIAtlasRect _Img, int _MaxWidth)
	{
		m_Key = _Key;
		m_Texture = _Texture;
		m_Img = _Img;
		m_MaxWidth = _MaxWidth <= 0 ? int.MaxValue : _MaxWidth;
	}

	/// <summary>The sprite key.</summary>
	public string Key { get { return m_Key; } }

	/// <summary>The loaded texture.</summary>
	public ResourceManager.TexturePtr Texture { get { return m_Texture; } }

	/// <summary>The sprite the image fills.</summary>
	public UIAtlasRect Img { get { return m_Img; } }

	/// <summary>The widest the packed image may be.</summary>
	public int MaxWidth { get { return m_MaxWidth; } }

	/// <summary>The packed width: the texture's, capped at MaxWidth (at least 1).</summary>
	public int PackWidth
	{
		get { return m_Texture == null ? 0 : System.Math.Max(1, System.Math.Min(m_Texture.Width, m_MaxWidth)); }
	}

	/// <summary>The packed height: the texture's, shrunk in proportion when the width is capped (at least 1).</summary>
	public int PackHeight
	{
		get
		{
			if (m_Texture == null || m_Texture.Width <= 0)
				return 0;
			if (m_Texture.Width <= m_MaxWidth)
				return System.Math.Max(1, m_Texture.Height);
			return System.Math.Max(1, (int)System.Math.Round((double)m_Texture.Height * m_MaxWidth / m_Texture.Width));
		}
	}

	#endregion
}
