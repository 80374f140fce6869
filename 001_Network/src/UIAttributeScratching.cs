using UnityEngine;

/// <summary>
/// Marks a subtree drawn through a scratch mask (lottery tickets).
/// </summary>
public class UIAttributeScratching : UIAttribute
{
	/// <summary>The type id (set by UIAttributePrebuild.Init).</summary>
	public static int ID = 5;

	public UIAttributeScratching(UINode _Root) : base(_Root) { }

	public override int TypeID { get { return ID; } }
}
