using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UIPlayersList : UIObjectsList
{

	/***********************************************************************************************************
	 * CREATE																					
	 ***********************************************************************************************************/
	/// <summary>
	/// Create simple rank list.
	/// </summary>
	/// <returns>The new component.</returns>
	/// <param name="_Group">Parent node.</param>
	/// <param name="_ID">Unique id.</param>
	/// <param name="_Rect">Position on screen.</param>
	/// <param name="_FindItems">Method that will get items.</param>
	/// <param name="_CreateView">Method that create node for items.</param>
	/// <param name="_Selector">Method that determines if item is selected.</param>
	/// <param name="_ObjectStyle">Item graphical style.</param>
	/// <param name="_BorderStyle">Border graphical style</param>
	public static UIPlayersList Create(UINode _Group, string _ID, Rect _Rect, FindItemsDelegate _FindItems, CreateViewDelegate _CreateView, ISelector _Selector = null, string _ObjectStyle = "table_cell_toggle", string _BorderStyle = "table_cell_empty")
	{
		UIPlayersList _List = UITools.CreateObject<UIPlayersList>(_Group, _ID);
		_List.Create(_Rect, _FindItems, _CreateView, _Selector, _ObjectStyle, _BorderStyle, true);
		return _List;
	}
	
	/***********************************************************************************************************
	 * CONTENT																					
	 ***********************************************************************************************************/
	/// <summary>
	/// Create node for shared items.
	/// </summary>
	/// <returns>The root node for the item.</returns>
	/// <param name="_Group">Parent node.</param>
	/// <param name="_ObjectStyle">Item graphical style</param>
	/// <param name="_Item">Item to be displayed in cell.</param>
	/// <param name="_Index">Index in list.</param>
	public static UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index)
	{
		if (_Item is PlayerInfo)
		{
			return UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, _Group.RectInLCS.width, 96f), _Item as PlayerInfo, _ObjectStyle,
											PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Status);
		}
		else { return null; }
	}
	
	/***********************************************************************************************************
	 * DEFAULT METHODS																				
	 ***********************************************************************************************************/
	/// <summary>
	/// Finds the friends agains given search string.
	/// </summary>
	/// <param name="_QueryID">Unique query id.</param>
	/// <param name="_Query">Search string.</param>
	/// <param name="_Reset">If set to <c>true</c> send reset.</param>
	/// <param name="_Response">Response for query.</param>
	public static void FindFriends(string _Query, int _QueryID, bool _Reset, ResponseDelegate _Response)
	{
		// Create list of players
		List<PlayerInfo> _Slots = new List<PlayerInfo>();

		// Empty/null query => return all friends
		if (string.IsNullOrEmpty(_Query) || string.IsNullOrEmpty(_Query.Trim()))
		{
			// Copies the list so sorting never reorders the friend manager's own collection.
			_Slots = new List<PlayerInfo>(FriendManager.instance.Friends);
			// Order: Online by nick, then Lobby by nick, then all other states by most recent
			// LastLogin first.
			_Slots.Sort((p1, p2) =>
				{
					// Won't compare status, that is responsibility of .Send( .. /FriendsStatus) calls which syncronizes friend manager & UI
					// just organize by group - online players first and than offline players based on last login time.

					PlayerInfo.State s1 = p1.GetState();
					PlayerInfo.State s2 = p2.GetState();

					if (s1 == PlayerInfo.State.InGame)
					{
						if (s2 == PlayerInfo.State.InGame)
						{
							return p1.Nick.CompareTo(p2.Nick);
						}
						else { return -1; }
					}
					else if (s1 == PlayerInfo.State.Lobby)
					{
						if     (s2 == PlayerInfo.State.InGame)	{ return  1; }
						else if(s2 == PlayerInfo.State.Lobby  )	{ return p1.Nick.CompareTo(p2.Nick); }
						else														{ return -1; }
					}
					else
					{
						// Arguments are swapped so later logins come first.
						if(s2 == PlayerInfo.State.Offline)	{ return p2.LastLogin.CompareTo(p1.LastLogin); }
						else										{ return  1; }
					}
				});
		}
		else
		{
			// Convert to lowercase
			_Query = _Query.ToLower();
			
			// check if it's a player ID
			ulong		_ID = 0;
			// A player ID takes priority over e-mail and name matching below; _ID stays 0 when the
			// query is not an ID.
			if (Utility.StringIsPlayerID(_Query))
			{
				_ID = Utility.GenerateIDFromQuery(Utility.ConvertPlayerIdToSerachFormat(_Query));
			}
			
			// Check if query is an e-mail address
			_Query		= _Query.ToLower();
			bool _IsEmailValid = Utility.IsEmailAddressValid(_Query);
			
			// Iterate through all friends
			foreach (PlayerInfo _Player in FriendManager.instance.Friends)
			{
				// Player ID search
				if (_ID != 0)
				{
					if (_Player.ID == _ID) { _Slots.Add(_Player); }
				}
				// E-mail
				else if (_IsEmailValid)
				{
					// E-mail and nick matches are case-insensitive prefix matches against the
					// lowercased query.
					if (!string.IsNullOrEmpty(_Player.EMail) && _Player.EMail.ToLower().StartsWith(_Query)) { _Slots.Add(_Player); }
				}
				// Player name
				else if (!string.IsNullOrEmpty(_Player.Nick) && _Player.Nick.ToLower().StartsWith(_Query))
				{
					_Slots.Add(_Player);
				}
			}
		}
		
		// Send results
		if (_Response != null) { _Response.Invoke(new ArrayList(_Slots), _QueryID, _Reset); }
	}
	
	/// <summary>
	/// Finds the users agains given search string.
	/// </summary>
	/// <param name="_QueryID">Unique query id.</param>
	/// <param name="_Query">Search string.</param>
	/// <param name="_Reset">If set to <c>true</c> send reset.</param>
	/// <param name="_Response">Response for query.</param>
	public static void FindUsers(string _Query, int _QueryID, bool _Reset, ResponseDelegate _Response)
	{
		// Setup response action
		System.Action<PlayerInfo[]> DoResponse = (_Players) =>
			{
				// Send results
				if (_Response != null) { _Response.Invoke(_Players != null ? new ArrayList(_Players) : null, _QueryID, _Reset); }
			};
		
		// Empty/null query => return nothing
		if (string.IsNullOrEmpty(_Query) || string.IsNullOrEmpty(_Query.Trim()))
		{
			// Blank queries answer at once with null instead of an empty list, so callers must
			// handle null.
			DoResponse(null);
		}
		// Non-empty query
		else
		{
			// Check player ID search
			bool _IsID = Utility.StringIsPlayerID(_Query);
			
			// Return no-result method
			System.Action<string> _ReturnNoResult = (_Error) =>
			{
					DoResponse(null);
					Print.LogWarning(_Error);
			};
	
			// Send request
			if(_IsID)
			{
				// Only the ID search converts the query; name and e-mail searches send it
				// unchanged, not lowercased.
				string _PlayerId = Utility.ConvertPlayerIdToSerachFormat(_Query);
		
				// ID search
				GameClient.instance.Send(new Network.Packets.FindUsers(Utility.GenerateIDFromQuery(_PlayerId), DoResponse, _ReturnNoResult));
			}
			else
			{
				// Name/e-mail search
				GameClient.instance.Send(new Network.Packets.FindUsers(_Query,  DoResponse, _ReturnNoResult));
			}
		}
	}
}
