/*
 * Builds the invite panel once, when it is created. The friend list is copied and sorted, the
 * panel height is fixed from the number of rows, and each row gets an avatar, a nick and an invite
 * button stored in m_Buttons under the friend's ID. A click goes through Invite, which puts the ID
 * in m_Invited before the request, disables the button and passes the request to
 * FriendManager.InviteToTable. The success and failure callbacks arrive later and update the
 * button and status line through SetButton and SetStatus. A failure clears the ID, so that friend
 * can be invited again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Content of the table invite dialog (UIDialogTableInvite): the player's friends, online ones
/// first, each with an invite button that sends INVITEBUDDY for this table through
/// FriendManager.InviteToTable. An invited friend's button turns into a "sent" mark; a failure
/// shows the server's message in the status line.
/// </summary>
public class UITableInvite : UINode
{
	#region Constants

	private const float ROW_HEIGHT = 64f;
	private const float ROW_SPACE = 6f;
	private const float BUTTON_WIDTH = 160f;
	private const float TITLE_HEIGHT = 50f;
	private const int MAX_ROWS = 6;

	#endregion

	#region Fields

	private Table m_Table;
	private UIText m_Status;
	private UIDraggable m_List;
	private readonly Dictionary<ulong, UIButton> m_Buttons = new Dictionary<ulong, UIButton>();
	private readonly HashSet<ulong> m_Invited = new HashSet<ulong>();

	#endregion

	#region Create

	public static UITableInvite Create(UINode _Group, string _ID, Rect _Rect, Table _Table)
	{
		UITableInvite invite = UITools.CreateObject<UITableInvite>(_Group, _ID);
		invite.Create(_Rect, _Table);
		return invite;
	}

	private void Create(Rect _Rect, Table _Table)
	{
		m_Table = _Table;

		// The friends are copied into a new list, so the sort below reorders only this copy; with
		// no FriendManager the list is empty and the panel shows the no-friends text.
		List<PlayerInfo> friends = FriendManager.instance != null ? new List<PlayerInfo>(FriendManager.instance.Friends) : new List<PlayerInfo>();
		// Online friends first, then by nick.
		friends.Sort((_A, _B) =>
		{
			// Comparing B with A sorts Online in descending order, which puts online friends
			// first; equal Online values fall back to a case-insensitive comparison of nicks.
			int online = _B.Online.CompareTo(_A.Online);
			return online != 0 ? online : string.Compare(_A.Nick, _B.Nick, StringComparison.OrdinalIgnoreCase);
		});

		// At least one row is reserved so the no-friends text has room, and at most six are sized
		// for: 3 friends give a list 3 * (64 + 6) = 210 high and a panel 50 + 210 + 40 = 300 high,
		// while 10 friends still give 420, with the remaining rows placed below that height inside
		// the draggable list.
		int rows = Mathf.Clamp(friends.Count, 1, MAX_ROWS);
		// The panel is never narrower than 480, whatever width the caller passes.
		float width = Mathf.Max(_Rect.width, 480f);
		float listHeight = rows * (ROW_HEIGHT + ROW_SPACE);
		base.Create(new Rect(_Rect.x, _Rect.y, width, TITLE_HEIGHT + listHeight + 40f));

		UIText.Create(this, "title", new Rect(0f, 0f, width, TITLE_HEIGHT), Language.Get("TABLE_INVITE_TITLE", false, "Invite friends to the table"), UIRender.GetStyle("dialog_title"));

		if (friends.Count == 0)
		{
			UIText.Create(this, "no_friends", new Rect(0f, TITLE_HEIGHT, width, ROW_HEIGHT), Language.Get("TABLE_INVITE_NO_FRIENDS", false, "You have no friends to invite yet"), UIRender.GetStyle("menu_message_label"));
		}
		else
		{
			m_List = UIDraggable.Create(this, "friends", new Rect(0f, TITLE_HEIGHT, width, listHeight), new Vector2(0f, 1f), false);
			for (int i = 0; i < friends.Count; ++i)
			{
				CreateRow(m_List.Movable, i, width, friends[i]);
			}
			m_List.Movable.ApplyBoundChildRectToSelf();
		}

		// The status line sits 5 below the list, inside the 40 added to the panel height, and
		// starts empty.
		m_Status = UIText.Create(this, "status", new Rect(0f, TITLE_HEIGHT + listHeight + 5f, width, 30f), string.Empty, UIRender.GetStyle("menu_message_label"));
	}

	private void CreateRow(UINode _Parent, int _Index, float _Width, PlayerInfo _Friend)
	{
		// Rows are stacked 70 apart (64 high plus a 6 gap), so row 2 starts at y = 140; the
		// friend's ID in the node name keeps row names apart.
		UINode row = UINode.Create(_Parent, "friend_" + _Friend.ID, new Rect(0f, _Index * (ROW_HEIGHT + ROW_SPACE), _Width, ROW_HEIGHT), false);
		UIPlayerAvatar.Create(row, "avatar", new Rect(5f, 2f, ROW_HEIGHT - 4f, ROW_HEIGHT - 4f), _Friend);
		// The nick fills the space between the avatar column and the button: at width 480 that is
		// 480 - 64 - 160 - 25 = 231.
		UIText.Create(row, "nick", new Rect(ROW_HEIGHT + 10f, 0f, _Width - ROW_HEIGHT - BUTTON_WIDTH - 25f, ROW_HEIGHT), _Friend.Nick ?? string.Empty, UIRender.GetStyle("friends_list_nick"));

		PlayerInfo friend = _Friend;
		// The button is right-aligned 5 from the edge (x = 315 at width 480) and inset 7 at top
		// and bottom; a click calls Invite with this row's friend.
		UIButton button = UIButton.Create(row, "invite", new Rect(_Width - BUTTON_WIDTH - 5f, 7f, BUTTON_WIDTH, ROW_HEIGHT - 14f),
			Language.Get("TABLE_INVITE_BUTTON", false, "Invite"), UIRender.GetStyle("button_positive"), () => Invite(friend), UIButtonHoverModificator.AppearingEffect);
		// Keyed by friend ID so the invite callbacks can find the button again; a second friend
		// with the same ID replaces the first one's entry.
		m_Buttons[_Friend.ID] = button;
	}

	#endregion

	#region Invite

	/// <summary>Sends the invitation once per friend; the button shows the result.</summary>
	private void Invite(PlayerInfo _Friend)
	{
		// An ID already in m_Invited means a request is pending or has succeeded, so repeated
		// clicks send nothing; without a FriendManager a click does nothing.
		if (_Friend == null || m_Invited.Contains(_Friend.ID) || FriendManager.instance == null)
			return;

		// The ID is recorded before the request, so clicks made while the reply is awaited are
		// already blocked.
		m_Invited.Add(_Friend.ID);
		SetButton(_Friend.ID, Language.Get("TABLE_INVITE_SENDING", false, "..."), false);

		FriendManager.instance.InviteToTable(_Friend, m_Table,
			() =>
			{
				// The reply can arrive after the dialog is gone; returning early keeps the handler
				// away from a node that no longer exists.
				if (this.IsNULL())
					return;
				// The button stays disabled after success, so this dialog cannot invite the same
				// friend twice.
				SetButton(_Friend.ID, Language.Get("TABLE_INVITE_SENT", false, "Sent"), false);
				SetStatus(string.Format(Language.Get("TABLE_INVITE_SENT_TO", false, "Invitation sent to {0}"), _Friend.Nick));
			},
			(_Error) =>
			{
				if (this.IsNULL())
					return;
				// Clearing the ID and re-enabling the button lets the player retry this friend.
				m_Invited.Remove(_Friend.ID);
				SetButton(_Friend.ID, Language.Get("TABLE_INVITE_BUTTON", false, "Invite"), true);
				// A null or empty message from the server is replaced by the localised generic
				// error text.
				SetStatus(string.IsNullOrEmpty(_Error) ? Language.Get("ERROR_SERVICE_UNAVABLE", false, "Error") : _Error);
			});
	}

	private void SetButton(ulong _ID, string _Text, bool _Enabled)
	{
		UIButton button;
		// Nothing happens for an ID without a row, or for a button that no longer exists.
		if (m_Buttons.TryGetValue(_ID, out button) && button.IsNotNULL())
		{
			// The label keeps "Invite"; a disabled button shows the invitation is on its way or sent.
			button.Condition = _Enabled;
		}
	}

	private void SetStatus(string _Text)
	{
		if (m_Status.IsNotNULL())
			m_Status.Text = _Text;
	}

	#endregion
}
