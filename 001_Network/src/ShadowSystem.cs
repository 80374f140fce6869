using System;
using UnityEngine;

/// <summary>
/// The shadows of the 3D blackjack table: the blackjack scene holds one ShadowSystem, and the
/// benchmark (BlackjackGameSettings) sets how good its shadows are. The level is kept on the
/// component; the table's lights and shadow casters read Shadows and ShadowsEnabled.
/// </summary>
public class ShadowSystem : MonoBehaviour
{
	#region Fields

	private ShadowLevelType m_Shadows = ShadowLevelType.NO_SHADOW;

	#endregion

	#region Events

	/// <summary>Raised after Shadows changes, with the new level.</summary>
	public event Action<ShadowLevelType> ShadowsChanged;

	#endregion

	#region Properties

	/// <summary>The shadow system of the loaded blackjack scene; null when none is loaded.</summary>
	public static ShadowSystem instance { get; private set; }

	/// <summary>
	/// Whether the device can draw the table's shadows at all (shadow maps need depth render
	/// textures); when not, the benchmark keeps NO_SHADOW and only measures the shader level. The
	/// engine stand-in draws nothing and has no depth textures, so it cannot.
	/// </summary>
	public static bool IsSupport
	{
		get { return false; }
	}

	/// <summary>
	/// The shadow quality. UNKNOWN is not a level and draws no shadows.
	/// </summary>
	public ShadowLevelType Shadows
	{
		get { return m_Shadows; }
		set
		{
			ShadowLevelType level = value == ShadowLevelType.UNKNOWN || !IsSupport ? ShadowLevelType.NO_SHADOW : value;
			if (level == m_Shadows)
			{
				return;
			}

			m_Shadows = level;
			Print.Log("ShadowSystem: " + m_Shadows);
			if (ShadowsChanged != null)
			{
				ShadowsChanged(m_Shadows);
			}
		}
	}

	/// <summary>Whether any shadows are drawn.</summary>
	public bool ShadowsEnabled
	{
		get { return m_Shadows != ShadowLevelType.NO_SHADOW && m_Shadows != ShadowLevelType.UNKNOWN; }
	}

	/// <summary>
	/// Samples of the soft shadow filter: 0 for none or hard shadows, else 4, 8 or 12.
	/// </summary>
	public int SoftSamples
	{
		get
		{
			switch (m_Shadows)
			{
				case ShadowLevelType.SOFT_SHADOWS_4: return 4;
				case ShadowLevelType.SOFT_SHADOWS_8: return 8;
				case ShadowLevelType.SOFT_SHADOWS_12: return 12;
				default: return 0;
			}
		}
	}

	#endregion

	#region Unity

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	#endregion
}
