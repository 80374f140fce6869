/*
 * Image whose material uses the "UI/Progress" shader. Progress and colour are written straight
 * into shader properties, and the atlas texture is rebound whenever the sprite changes.
 */
using UnityEngine;

/// <summary>
/// Внутриигровое сообщение с прогрессом.
/// </summary>
public class UIMessageProgress : UIImage {
	public UIMessageProgress() {
		
	}
	
	public static UIMessageProgress Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style) {
		UIMessageProgress image = UITools.CreateObject<UIMessageProgress>(_Group, _ID);
		image.Create(_Rect, _StyleState, _IsFrame, _Style);
		
		return image;
	}

	//shader functions
	public float Progress {
		set {
			if (m_MaterialDescr != null) {
				// Values outside 0 to 1 are clamped. Before a material exists, the setters do
				// nothing.
				m_MaterialDescr.Material.SetFloat("_Progress", Mathf.Clamp01(value));
			}
		}
	}

	public Color Color {
		set {
			if (m_MaterialDescr != null) {
				m_MaterialDescr.Material.SetColor("_Color", value);
			}
		}
	}

	protected override void OnSpriteUpdate(UIAtlasRect _Sprite) {
		base.OnSpriteUpdate(_Sprite);

		if (Sprite.Valid && m_MaterialDescr != null) {
			SetupMainTex(m_MaterialDescr.Material);
		}
	}

	protected override UIMaterial LoadMaterial() {
		// The factory builds the material from the progress shader and binds the current sprite's
		// atlas texture at creation time.
		return new UISpecialMaterial((_Material) => {
				Material material = new Material(LoadShader(_Material, _Material.ForceBlendMode));

				SetupMainTex(material);

				return material;
			},
			LoadShader, GetAttributes(), false
		);
	}

	/// <summary>
	/// Both arguments are ignored; the same shader is always returned.
	/// </summary>
	private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode) {
		return Shader.Find("UI/Progress");
	}

	private void SetupMainTex(Material _Material) {
		if (Sprite != null && Sprite.Valid) {
			_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
			// Stores reciprocal texture dimensions. A 1024x512 atlas gives (1/1024, 1/512).
			_Material.SetVector("_MainTexSize", new Vector2(1.0f / Sprite.Atlas.Texture.width, 1.0f / Sprite.Atlas.Texture.height));
		}
	}
}
