using UnityEngine;

/// <summary>
/// Scales the drawing of the subtree.
/// </summary>
public class UIAttributeScale : UIAttribute
{
	/// <summary>The type id (set by UIAttributePrebuild.Init).</summary>
	public static int ID = 4;

	public UIAttributeScale(UINode _Root) : base(_Root) { }

	public override int TypeID { get { return ID; } }

	/// <summary>The scale applied to the subtree.</summary>
	public float Scale = 1f;
}
