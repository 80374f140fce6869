using System;
using UnityEngine;

/// <summary>
/// A UI material that its image makes itself: a callback builds the engine material and another
/// picks the shader (told whether blending is forced). Blending is forced while the node's
/// attributes need it (clipping, or a colour attribute with alpha below 1); Apply switches the
/// shader when that changes. A unique material is never shared with another image.
/// </summary>
public class UISpecialMaterial : UIMaterial
{
	#region Fields

	private static int s_Counter = 0;

	private readonly Func<UIMaterial, Material> m_CreateMaterial;
	private readonly Func<UIMaterial, bool, Shader> m_LoadShader;
	private readonly UIAttribute[] m_Attributes;
	private readonly bool m_Unique;
	private readonly string m_Key;
	private bool m_BlendForced;

	#endregion

	#region Construction

	/// <param name="_CreateMaterial">Builds the engine material.</param>
	/// <param name="_LoadShader">Picks the shader (null: the shader is never switched).</param>
	/// <param name="_Attributes">The attributes of the node drawn with it.</param>
	/// <param name="_Unique">The material belongs to one image only.</param>
	public UISpecialMaterial(Func<UIMaterial, Material> _CreateMaterial, Func<UIMaterial, bool, Shader> _LoadShader, UIAttribute[] _Attributes, bool _Unique)
	{
		m_CreateMaterial = _CreateMaterial;
		m_LoadShader = _LoadShader;
		m_Attributes = _Attributes ?? new UIAttribute[0];
		m_Unique = _Unique;
		m_BlendForced = NeedsBlend(m_Attributes);
		m_Key = "UISpecialMaterial#" + (++s_Counter);
	}

	#endregion

	#region Properties

	/// <summary>The attributes of the node drawn with the material.</summary>
	public UIAttribute[] Attributes { get { return m_Attributes; } }

	/// <summary>The material belongs to one image only.</summary>
	public bool Unique { get { return m_Unique; } }

	/// <summary>Blending is forced by the node's attributes.</summary>
	public bool BlendForced { get { return m_BlendForced; } }

	public override bool ForceBlendMode { get { return m_BlendForced; } }

	/// <summary>Each special material is its own (callbacks cannot be compared).</summary>
	public override string Key { get { return m_Key; } }

	#endregion

	#region Material

	protected override Material CreateMaterial()
	{
		m_BlendForced = NeedsBlend(m_Attributes);
		Material material = m_CreateMaterial != null ? m_CreateMaterial(this) : null;
		if (material == null)
			material = new Material(m_LoadShader != null ? m_LoadShader(this, m_BlendForced) : Shader.Find("UI/Blend"));
		return material;
	}

	/// <summary>Switches the shader when the attributes start or stop forcing blending.</summary>
	public override void Apply()
	{
		bool blend = NeedsBlend(m_Attributes);
		if (blend == m_BlendForced)
			return;
		m_BlendForced = blend;
		if (m_LoadShader != null)
		{
			Shader shader = m_LoadShader(this, blend);
			if (shader != null)
				Material.shader = shader;
		}
	}

	/// <summary>Clipping, or a colour attribute with alpha below 1, needs a blending shader.</summary>
	public static bool NeedsBlend(UIAttribute[] _Attributes)
	{
		if (_Attributes == null)
			return false;
		foreach (UIAttribute attribute in _Attributes)
		{
			if (attribute == null)
				continue;
			if (attribute is UIAttributeClipping)
				return true;
			UIAttributeColor color = attribute as UIAttributeColor;
			if (color != null && color.Alpha < 1f)
				return true;
		}
		return false;
	}

	#endregion
}
