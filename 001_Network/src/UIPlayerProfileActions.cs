using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The action buttons of another player's profile: add or remove as friend, write a message, send
/// chips and send a gift (none for the player's own profile). The buttons stand in a row centred
/// in the block, _ButtonHeight high, _HorOffset apart and at least _HorOffsetFix from its edges;
/// with captions each has its name under it. Opening another screen runs the profile's action
/// (which closes a profile dialog); a change to the player's friends or gifts runs _Changed.
/// </summary>
public class UIPlayerProfileActions : UINode
{
	#region Types

	private class ActionButton
	{
		public string ID;
		public string Caption;
		public string Style;
		public Action Click;
	}

	#endregion

	#region Fields

	private PlayerInfo m_Player;
	private Table m_Table;
	private Action m_Action;
	private Action m_Changed;

	#endregion

	#region Create

	public static UIPlayerProfileActions Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, Action _Action, bool _WithText,
		float _ButtonHeight, float _HorOffsetFix, float _HorOffset, Action _Changed)
	{
		UIPlayerProfileActions node = UITools.CreateObject<UIPlayerProfileActions>(_Group, _ID);
		node.Create(_Rect, _Player, _Table, _Action, _WithText, _ButtonHeight, _HorOffsetFix, _HorOffset, _Changed);
		return node;
	}

	private void Create(Rect _Rect, PlayerInfo _Player, Table _Table, Action _Action, bool _WithText, float _ButtonHeight, float _HorOffsetFix, float _HorOffset, Action _Changed)
	{
		base.Create(_Rect);
		m_Player = _Player;
		m_Table = _Table;
		m_Action = _Action;
		m_Changed = _Changed;

		List<ActionButton> buttons = GetButtons();
		if (buttons.Count == 0)
			return;

		float width = Mathf.Min(_ButtonHeight, (RectInLCS.width - _HorOffsetFix * 2f - _HorOffset * (buttons.Count - 1)) / buttons.Count);
		float total = width * buttons.Count + _HorOffset * (buttons.Count - 1);
		float x = (RectInLCS.width - total) / 2f;
		UIStyle captionStyle = UIRender.GetStyle("profile_action_caption");

		foreach (ActionButton button in buttons)
		{
			UIButton.Create(this, button.ID, new Rect(x, 0f, width, _ButtonHeight), string.Empty, UIRender.GetStyle(button.Style), button.Click, UIButtonHoverModificator.AppearingEffect);
			if (_WithText)
			{
				UIText.Create(this, button.ID + "_caption", new Rect(x - _HorOffset / 2f, _ButtonHeight, width + _HorOffset, Mathf.Max(0f, RectInLCS.height - _ButtonHeight)),
					button.Caption, captionStyle, false);
			}
			x += width + _HorOffset;
		}
	}

	#endregion

	#region Private

	private List<ActionButton> GetButtons()
	{
		List<ActionButton> buttons = new List<ActionButton>();
		if (m_Player == null || m_Player.IsAccount)
			return buttons;

		bool friend = FriendManager.instance != null && FriendManager.instance.IsFriend(m_Player.ID);
		buttons.Add(new ActionButton
		{
			ID = friend ? "remove_friend" : "add_friend",
			Caption = Language.Get(friend ? "PROFILE_ACTION_REMOVE_FRIEND" : "PROFILE_ACTION_ADD_FRIEND"),
			Style = friend ? "profile_action_remove_friend" : "profile_action_add_friend",
			Click = () =>
			{
				if (friend) UIDialogBuddyRemove.Instantiate(m_Player);
				else UIDialogBuddyAdd.Instantiate(m_Player);
				Changed();
			},
		});
		buttons.Add(new ActionButton
		{
			ID = "message",
			Caption = Language.Get("PROFILE_ACTION_MESSAGE"),
			Style = "profile_action_message",
			Click = () =>
			{
				RunAction();
				MenuSignals.Instantiate(UISignals.PageType.Messages, m_Player);
			},
		});
		buttons.Add(new ActionButton
		{
			ID = "send_chips",
			Caption = Language.Get("PROFILE_ACTION_SEND_CHIPS"),
			Style = "profile_action_send_chips",
			Click = () => UIDialogChipsSend.Instantiate(m_Player, Changed),
		});
		buttons.Add(new ActionButton
		{
			ID = "send_gift",
			Caption = Language.Get("PROFILE_ACTION_SEND_GIFT"),
			Style = "profile_action_send_gift",
			Click = () => UIDialogGiftsShop.Instantiate((UINodeObserver)(m_Table.IsNotNULL() ? m_Table : null), new PlayerInfo[] { m_Player }, _Gift => Changed()),
		});
		return buttons;
	}

	private void RunAction()
	{
		if (m_Action != null)
			m_Action();
	}

	private void Changed()
	{
		if (m_Changed != null)
			m_Changed();
	}

	#endregion
}
