using UnityEngine;

/// <summary>
/// The plain material of images: the "UI/Opaque", "UI/Blend" or "UI/Font" shader with a texture
/// (an atlas page). Images of one page, shader and attribute set share one material.
/// </summary>
public class UISimpleMaterial : UIMaterial
{
	#region Fields

	private readonly UIShaderType m_ShaderType;
	private readonly Texture m_Texture;
	private readonly UIAttribute[] m_Attributes;

	#endregion

	#region Construction

	public UISimpleMaterial(UIShaderType _ShaderType, Texture _Texture, UIAttribute[] _Attributes)
	{
		// Clipping or transparency needs blending even for an opaque image.
		m_ShaderType = _ShaderType == UIShaderType.Opaque && UISpecialMaterial.NeedsBlend(_Attributes) ? UIShaderType.Blend : _ShaderType;
		m_Texture = _Texture;
		m_Attributes = _Attributes ?? new UIAttribute[0];
	}

	#endregion

	#region Properties

	/// <summary>The shader kind.</summary>
	public UIShaderType ShaderType { get { return m_ShaderType; } }

	/// <summary>The texture drawn.</summary>
	public Texture Texture { get { return m_Texture; } }

	/// <summary>The attributes of the nodes drawn with it.</summary>
	public UIAttribute[] Attributes { get { return m_Attributes; } }

	/// <summary>Shader, texture and attribute objects: equal ones share the material.</summary>
	public override string Key
	{
		get
		{
			System.Text.StringBuilder key = new System.Text.StringBuilder("UISimpleMaterial#");
			key.Append(m_ShaderType).Append('#').Append(m_Texture != null ? m_Texture.GetInstanceID() : 0);
			foreach (UIAttribute attribute in m_Attributes)
				key.Append('#').Append(attribute != null ? attribute.GetHashCode() : 0);
			return key.ToString();
		}
	}

	#endregion

	#region Material

	protected override Material CreateMaterial()
	{
		Material material = new Material(Shader.Find("UI/" + m_ShaderType));
		if (m_Texture != null)
			material.mainTexture = m_Texture;
		return material;
	}

	#endregion
}
