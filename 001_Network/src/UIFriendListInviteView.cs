using System;
using UnityEngine;

/// <summary>
/// A row of the list of social friends to invite (UIFriendListInvite): the friend's picture and
/// name and a check box showing whether he is picked. While no more friends may be picked
/// (the invitation limit), the box of an unpicked friend is shown greyed.
/// </summary>
public class UIFriendListInviteView : UIObjectsListItem
{
	#region Constants

	/// <summary>The height of a row.</summary>
	public const float Height = 80f;

	private const float PADDING = 10f;

	#endregion

	#region Fields

	private SocialFriend m_Friend;
	private Func<bool> m_CanSelect;
	private bool m_Selected;
	private UIImage m_Check;
	private UIImage m_Box;

	#endregion

	#region Create

	public static UIFriendListInviteView Create(UINode _Group, string _ID, Rect _Rect, int _Index, SocialFriend _Friend, bool _Selected, Func<bool> _CanSelect)
	{
		UIFriendListInviteView view = UITools.CreateObject<UIFriendListInviteView>(_Group, _ID);
		view.Create(_Rect, _Index, _Friend, _Selected, _CanSelect);
		return view;
	}

	private void Create(Rect _Rect, int _Index, SocialFriend _Friend, bool _Selected, Func<bool> _CanSelect)
	{
		base.Create(_Rect);
		Index = _Index;
		Item = _Friend;
		m_Friend = _Friend;
		m_CanSelect = _CanSelect;

		float size = RectInLCS.height - PADDING * 2f;
		UIImage.Create(this, "picture", new Rect(PADDING, PADDING, size, size), UIRender.GetStyle("default_avatar"));
		UILabel.Create(this, "name", new Rect(size + PADDING * 2f, PADDING, RectInLCS.width - size * 2f - PADDING * 4f, size),
			_Friend != null ? _Friend.Name : string.Empty, UIRender.GetStyle("friends_list_name"), false);

		Rect boxRect = new Rect(RectInLCS.width - size - PADDING, PADDING, size, size);
		m_Box = UIImage.Create(this, "check_box", boxRect, UIRender.GetStyle("checkbox_background"));
		m_Check = UIImage.Create(this, "check_mark", boxRect, UIRender.GetStyle("checkbox_mark"));
		Selected = _Selected;
	}

	#endregion

	#region Properties

	/// <summary>The friend of the row.</summary>
	public SocialFriend Friend { get { return m_Friend; } }

	/// <summary>The friend is picked: the check mark shows.</summary>
	public override bool Selected
	{
		get { return m_Selected; }
		set
		{
			m_Selected = value;
			UpdateView();
		}
	}

	#endregion

	#region Private

	private void Update()
	{
		UpdateView();
	}

	private void UpdateView()
	{
		if (m_Check.IsNotNULL())
			m_Check.SetLayerVisibility(m_Selected);
		if (m_Box.IsNotNULL())
			m_Box.Alpha = m_Selected || m_CanSelect == null || m_CanSelect() ? 1f : 0.5f;
	}

	#endregion
}
