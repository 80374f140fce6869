/*
 * Shows a searchable list of friends where picking a player passes that PlayerInfo to the caller's
 * action and then runs the close callback. Create lays out a 50-unit finder strip on top, the list
 * frame below it and a help line at the bottom, and then runs a search with the last query. The
 * list gets its results through FindFriends, which appends the result count as a trailing int
 * item. CreateView turns players and that int into rows.
 */
using UnityEngine;
using System.Collections;

public class UICreateThread : UINode, UIObjectsList.ISelector {
	private System.Action<PlayerInfo> m_Action;
	private System.Action m_Close;
	
	public static string ID { get { return "UIContentCreateThread"; } }
	
	public static UICreateThread Create(UINode _Group, string _ID, Rect _Rect, System.Action<PlayerInfo> _Action, System.Action _Close) {
		UICreateThread node = UITools.CreateObject<UICreateThread>(_Group, _ID);
		node.Create(_Rect, _Action, _Close);
		return node;
	}
	
	/// <summary>
	/// Only PlayerInfo items react, so the trailing counter item is ignored; the action always runs
	/// before close.
	/// </summary>
	public void SelectItem(UIObjectsListItem _View, object _Item) {
		if (_Item is PlayerInfo) {
			if (m_Action != null) {
				m_Action(_Item as PlayerInfo);
			}
			if (m_Close != null) {
				m_Close();
			}
		}
	}

	public void DisplayView(UIObjectsListItem _View, object _Item) {
	}

	public void UpdateItems(ArrayList _Items, bool _Reset) {
	}
	
	void Create(Rect _Rect, System.Action<PlayerInfo> _Action, System.Action _Close) {
		Create(_Rect);
		m_Action = _Action;
		m_Close = _Close;
		// The frame starts 50 below the top to make room for the finder and is 120 shorter, which
		// leaves 70 at the bottom where the help text sits.
		UIUtils.CreateInnerFrame(this, new Rect(RectInLCS.x, RectInLCS.y + 50, RectInLCS.width, RectInLCS.height - 120), (_Area) => {
			UIPlayersList list = UIPlayersList.Create(this, "list", _Area, FindFriends, CreateView, this, "table_cell_dark_lite");
			list.EnableAttribute(UIAttributeClipping.ID, true);
			UIFriendsSearchFinderView finder = UIFriendsSearchFinderView.Create(this, "finder", new Rect(0, 0, RectInLCS.width, 50), () => {
				MenuFriends.Instantiate(UIFriends.PageType.Invite, null, false);
				if (_Close != null) {
					_Close();
				}
			}, () => {
				MenuFriends.Instantiate(UIFriends.PageType.Search, null, false);
				if (_Close != null) {
					_Close();
				}
			}, list);				
			finder.Rect = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, 50);		
			UIUtils.CreateHelp(this, new Rect(0, RectInLCS.height - 50, RectInLCS.width - 20, 40), Language.Get("CHOOSE_FRIEND_HELP_TEXT"));
			// Fills the list only after the list and the finder both exist.
			list.SearchAgainUsingLastQuery(true);
		});
	}
	
	private void FindFriends(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response) {
		UIPlayersList.FindFriends(_Query, _QueryID, _Reset, (__Items, __QueryID, __Reset) => {
			// For example, 3 players become [p1, p2, p3, 3]; empty or null results get no counter
			// item.
			if (__Items != null && __Items.Count > 0) {
				__Items.Add(__Items.Count);
			}
			if (_Response != null) {
				_Response(__Items, __QueryID, __Reset);
			}
		});
	}
	
	private UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index) {
		UIObjectsListItem item = null;
		if (_Item is PlayerInfo) {
			item = UIPlayersListItem.Create(_Group, "player", new Rect(0, 0, _Group.RectInLCS.width, 75), _Item as PlayerInfo, _ObjectStyle, PlayerInfo.PropertyFlag.Nick);
		} else if (_Item is int) {
			item = UICounterListItem.Create(_Group, "counter", new Rect(0, 0, _Group.RectInLCS.width, 75), (int)_Item, _ObjectStyle);
		}		
		// Alternates by position: index 0 gets Enabled false and index 1 gets true.
		item.Enabled = !(_Index % 2 == 0);
		return item;
	}
}
