using UnityEngine;

/// <summary>
/// One row of a UIObjectsList: the view of one item. The list places the rows one under the other
/// and tells its selector when a row is tapped.
/// </summary>
[AddComponentMenu("UI/Objects List Item")]
public class UIObjectsListItem : UINode
{
	/// <summary>The item the row shows (set by the list).</summary>
	public object Item { get; set; }

	/// <summary>The row's index in the list (set by the list).</summary>
	public int Index { get; set; }

	/// <summary>The row is shown selected.</summary>
	public virtual bool Selected { get; set; }
}
