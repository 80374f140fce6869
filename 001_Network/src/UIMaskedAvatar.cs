using UnityEngine;

/// <summary>
/// An avatar image drawn through the avatar mask (rounded corners): the "UI/MaskedAvatar" shader
/// with the mask texture and the sprite's rect.
/// </summary>
public class UIMaskedAvatar : UIImage
{
	#region Create

	public static new UIMaskedAvatar Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true, bool _SkinnedMesh = false)
	{
		UIMaskedAvatar image = UITools.CreateObject<UIMaskedAvatar>(_Group, _ID);
		image.Create(_Rect, _StyleState, _IsFrame, _Style, _AlwaysOnScreen, _SkinnedMesh);
		return image;
	}

	#endregion

	#region Image

	/// <summary>The mask (a placeholder when the art is missing).</summary>
	protected virtual Texture MaskTexture { get { return Resources.Load("Textures/avatar_mask") as Texture; } }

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
			Material material = new Material(Shader.Find("UI/MaskedAvatar"));
			material.SetTexture("_MaskTex", MaskTexture);
			SetupMaterial(material);
			return material;
		}, null, GetAttributes(), true);
	}

	private void SetupMaterial(Material _Material)
	{
		if (Sprite != null && Sprite.Valid && Sprite.Atlas != null)
		{
			_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
			Rect uv = Sprite.UVs;
			_Material.SetVector("_MainTexRect", new Vector4(uv.x, uv.y, uv.width, uv.height));
		}
	}

	#endregion
}
