using UnityEngine;

/// <summary>
/// Clips the drawing of the subtree to the root's rect.
/// </summary>
public class UIAttributeClipping : UIAttribute
{
	/// <summary>The type id (set by UIAttributePrebuild.Init).</summary>
	public static int ID = 0;

	public UIAttributeClipping(UINode _Root) : base(_Root) { }

	public override int TypeID { get { return ID; } }
}
