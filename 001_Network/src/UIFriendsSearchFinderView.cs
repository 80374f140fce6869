using System;
using UnityEngine;

/// <summary>
/// The bar over a list of friends (UICreateThread): a field whose text filters the list as it is
/// typed (the list's search with that query), and two buttons, to invite new friends and to
/// search the players for new friends; each runs the caller's action.
/// </summary>
public class UIFriendsSearchFinderView : UINode
{
	#region Constants

	private const float BUTTON_WIDTH = 150f;
	private const float GAP = 8f;
	private const float BAR_HEIGHT = 50f;

	#endregion

	#region Fields

	private UIObjectsList m_List;
	private UITextField m_Field;

	#endregion

	#region Create

	public static UIFriendsSearchFinderView Create(UINode _Group, string _ID, Rect _Rect, Action _Invite, Action _Search, UIObjectsList _List)
	{
		UIFriendsSearchFinderView node = UITools.CreateObject<UIFriendsSearchFinderView>(_Group, _ID);
		node.Create(_Rect, _Invite, _Search, _List);
		return node;
	}

	private void Create(Rect _Rect, Action _Invite, Action _Search, UIObjectsList _List)
	{
		base.Create(_Rect);
		m_List = _List;

		float height = Mathf.Min(BAR_HEIGHT, RectInLCS.height);
		float fieldWidth = Mathf.Max(0f, RectInLCS.width - (BUTTON_WIDTH + GAP) * 2f);
		m_Field = UITextField.Create(this, "query", new Rect(0f, 0f, fieldWidth, height), string.Empty, Language.Get("FRIENDS_SEARCH_PLACEHOLDER"),
			UIRender.GetStyle("textfield_search"), 64, true, UIKeyboardType.Text, true);
		m_Field.TextChanged += OnQueryChanged;

		UIButton.Create(this, "button_invite", new Rect(fieldWidth + GAP, 0f, BUTTON_WIDTH, height), true, false, false, Language.Get("FRIENDS_PAGE_INVITE"),
			UIContentButton.ButtonType.Neutral.ToStyle(), _Invite);
		UIButton.Create(this, "button_search", new Rect(fieldWidth + GAP * 2f + BUTTON_WIDTH, 0f, BUTTON_WIDTH, height), true, false, false, Language.Get("FRIENDS_PAGE_SEARCH"),
			UIContentButton.ButtonType.Neutral.ToStyle(), _Search);
	}

	#endregion

	#region Properties

	/// <summary>The text the list is filtered with.</summary>
	public string Query
	{
		get { return m_Field.IsNotNULL() ? m_Field.Text : string.Empty; }
	}

	#endregion

	#region Private

	private void OnQueryChanged(string _Query)
	{
		if (m_List.IsNotNULL())
			m_List.SearchManual(_Query ?? string.Empty, true);
	}

	#endregion
}
