/// <summary>
/// A selectable list row that shows one player through a lite profile node. The static Create
/// instantiates the row under the parent, and the private Create sets its background and places the
/// profile inside it.
/// </summary>
public class UIPlayersListItem : UIObjectsListItemSelective
{
	public static UIPlayersListItem Create(UINode _Group, string _ID, UnityEngine.Rect _Rect, PlayerInfo _Player, string _Background,
										   PlayerInfo.PropertyFlag _PropertyFlag = PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Status)
	{
		UIPlayersListItem _ItemNode = UITools.CreateObject<UIPlayersListItem>(_Group, _ID);
		_ItemNode.Create(_Rect, _Player, _Background, _PropertyFlag);
		return _ItemNode;
	}

	private void Create(UnityEngine.Rect _Rect, PlayerInfo _Player, string _Background, PlayerInfo.PropertyFlag _PropertyFlag)
	{
		// With only the nick flag, the profile keeps the full row height. Any other flag mix
		// insets it one unit at top and bottom. Both cases leave 10 units free on the right.
		base.Create(_Rect, _Background);

		// Player's profile (avatar & badge) including player name
		UIPlayerProfileLite.Create(this, "profile",
								   _PropertyFlag == PlayerInfo.PropertyFlag.Nick
										? new UnityEngine.Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width - 10f, RectInLCS.height)
										: new UnityEngine.Rect(RectInLCS.x, RectInLCS.y + 1f, RectInLCS.width - 10f, RectInLCS.height - 2f),
								   _Player, _PropertyFlag, 0f, null);
	}
}
