using UnityEngine;

/// <summary>
/// An image cut to a circle with a thin outline (round avatars and notification icons): drawn
/// with the "UI/Circle" shader, which takes the sprite's rect and the outline colour.
/// </summary>
public class UICircleImage : UIImage
{
	#region Fields

	private Color m_OutlineColor = Color.white;

	#endregion

	#region Create

	public static new UICircleImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _AlwaysOnScreen = true)
	{
		UICircleImage image = UITools.CreateObject<UICircleImage>(_Group, _ID);
		image.Create(_Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen);
		return image;
	}

	#endregion

	#region Properties

	/// <summary>The colour of the ring around the circle.</summary>
	public Color OutlineColor
	{
		get { return m_OutlineColor; }
		set
		{
			m_OutlineColor = value;
			if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
				m_MaterialDescr.Material.SetColor("_OutlineColor", value);
		}
	}

	#endregion

	#region Image

	protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		base.OnSpriteUpdate(_Sprite);
		if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
			SetupMaterial(m_MaterialDescr.Material);
	}

	protected override UIMaterial LoadMaterial()
	{
		return new UISpecialMaterial(_Material =>
		{
			Material material = new Material(Shader.Find("UI/Circle"));
			SetupMaterial(material);
			return material;
		}, null, GetAttributes(), true);
	}

	private void SetupMaterial(Material _Material)
	{
		_Material.SetColor("_OutlineColor", m_OutlineColor);
		if (Sprite != null && Sprite.Valid && Sprite.Atlas != null)
		{
			_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
			Rect uv = Sprite.UVs;
			_Material.SetVector("_MainTexRect", new Vector4(uv.x, uv.y, uv.width, uv.height));
		}
	}

	#endregion
}
