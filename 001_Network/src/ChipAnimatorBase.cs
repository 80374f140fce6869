using System;
using UnityEngine;

/// <summary>
/// What the chip animators of the scene tables share: the height of the table cloth that chips and
/// stacks stand on, and the colours of chip value labels.
/// </summary>
public abstract class ChipAnimatorBase : MonoBehaviour
{
	#region Constants
	/// <summary>Label colour of the player's own chips (a rich-text colour name).</summary>
	protected const string OWN_CHIPS_LABEL_COLOR = "#ffffffff";
	/// <summary>Label colour of the opponents' chips.</summary>
	protected const string OPP_CHIPS_LABEL_COLOR = "#c8c8c8ff";
	/// <summary>The height of the cloth in the table models (world units).</summary>
	public const float BASE_Y = 0.02f;
	#endregion

	#region Fields
	private static float s_BaseY = BASE_Y;
	#endregion

	#region Methods
	/// <summary>The world height that chips and stacks on the table stand on.</summary>
	public static float GetBaseY()
	{
		return s_BaseY;
	}

	/// <summary>Sets the cloth height; the table sets it from its model when it loads.</summary>
	public static void SetBaseY(float _Y)
	{
		s_BaseY = _Y;
	}
	#endregion
}
