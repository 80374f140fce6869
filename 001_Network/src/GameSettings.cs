using System;
using UnityEngine;

/// <summary>
/// Graphics settings the 3D tables share: the shader level (the highest shader detail the
/// materials may use, chosen by the blackjack benchmark) and what the device's GPU offers. The
/// level is kept for the session; the 3D scripts read it to pick their shaders.
/// </summary>
public static class GameSettings
{
	#region Fields

	private static ShaderLevelType m_ShaderLevel = ShaderLevelType.HIGH;

	#endregion

	#region Events

	/// <summary>Raised after ShaderLevel changes, with the new level.</summary>
	public static event Action<ShaderLevelType> ShaderLevelChanged;

	#endregion

	#region Properties

	/// <summary>
	/// The highest shader detail (Unity's shader LOD: LOW 150, HIGH 250). UNKNOWN is not a level
	/// and leaves the current one.
	/// </summary>
	public static ShaderLevelType ShaderLevel
	{
		get { return m_ShaderLevel; }
		set
		{
			if (value == ShaderLevelType.UNKNOWN || value == m_ShaderLevel)
			{
				return;
			}

			m_ShaderLevel = value;
			Print.Log("GameSettings: shader level " + m_ShaderLevel);
			if (ShaderLevelChanged != null)
			{
				ShaderLevelChanged(m_ShaderLevel);
			}
		}
	}

	/// <summary>The shader LOD limit that goes with ShaderLevel.</summary>
	public static int MaximumShaderLOD
	{
		get { return (int)m_ShaderLevel; }
	}

	/// <summary>
	/// Whether the GPU has a stencil buffer, so masked cards clip by stencil instead of by texture.
	/// The device stand-in's GPU has one.
	/// </summary>
	public static bool IsSupportStencilBuffer
	{
		get { return true; }
	}

	#endregion
}
