using UnityEngine;

/// <summary>
/// The description of a material the UI draws with; UIRender shares equal ones (AllocMaterial).
/// </summary>
public abstract class UIMaterial
{
	private Material m_Material;

	/// <summary>How many users share the material (UIRender counts).</summary>
	public int References { get; set; }

	/// <summary>The engine material (made on first use).</summary>
	public Material Material
	{
		get
		{
			if (m_Material == null) m_Material = CreateMaterial();
			return m_Material;
		}
	}

	/// <summary>Makes the engine material.</summary>
	protected abstract Material CreateMaterial();

	/// <summary>Whether the material must draw blended whatever its style says.</summary>
	public virtual bool ForceBlendMode { get { return false; } }

	/// <summary>Whether clipping is done in the texture (no stencil buffer, or forced).</summary>
	public bool UseTexClip { get; set; }

	/// <summary>Sets the per-frame values on the material before drawing.</summary>
	public virtual void Apply() { }

	/// <summary>A key: equal keys share one material.</summary>
	public virtual string Key { get { return GetType().Name + "#" + GetHashCode(); } }

	/// <summary>Frees the engine material.</summary>
	public virtual void Release()
	{
		if (m_Material != null) Object.Destroy(m_Material);
		m_Material = null;
	}
}
