using UnityEngine;

/// <summary>
/// Marks a subtree that moves (dragged lists), so its drawing is rebuilt as it moves.
/// </summary>
public class UIAttributeMoving : UIAttribute
{
	/// <summary>The type id (set by UIAttributePrebuild.Init).</summary>
	public static int ID = 3;

	public UIAttributeMoving(UINode _Root) : base(_Root) { }

	public override int TypeID { get { return ID; } }
}
