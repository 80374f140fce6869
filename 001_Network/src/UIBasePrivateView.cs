using UnityEngine;

/// <summary>
/// Base of the "create a private table" card that a lobby controller puts beside its table list
/// (UILobbyController.CreatePrivateTableView): a node made under the list's draggable. When
/// LinkToList is true the list places it in front of the first table card and scrolls it with the
/// cards; otherwise it stays fixed at the left edge of the list.
/// </summary>
public abstract class UIBasePrivateView : UINode
{
	/// <summary>True when the card scrolls with the table cards.</summary>
	public virtual bool LinkToList { get { return true; } }

	protected override void DoEnable()
	{
		base.DoEnable();
	}
}
