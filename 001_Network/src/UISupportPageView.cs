/*
 * Lists one category's support questions as check items in a vertical scroll, with a title above
 * them. Items are stacked by UpdatePageViewRects, which runs again whenever an item resizes. One
 * item is selected at a time through OnQuestionSelected. An item's send action runs SendDataCor,
 * which waits for a connection, builds a form with device details, the question, optional images
 * and the comment, and posts it. Disabling the page or finishing a request clears every item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class UISupportPageView : UINode
{
	private const float ITEM_OFFSET = 10f;
	const float STANDARD_MARGIN			= 48f;

	#region instance fields

	List<SupportItem>		m_Questions;
	UISupportCheckItem		m_SelectedItem;
	
	UIDraggable				m_PageScroll;
	/// <summary>
	/// Replaced in Create by the category name and sent as the form's category field.
	/// </summary>
	string					m_SupportName = "Other";

	/// <summary>
	/// Items in display order; UpdatePageViewRects stacks them in this order.
	/// </summary>
	List<UISupportCheckItem> m_PageViews = new List<UISupportCheckItem>();

	#endregion

	#region statis methods

	public static UISupportPageView Create(UINode _Parent, string _ID, Rect _Rect, string _SupportName, List<SupportItem> _Questions)
	{
		UISupportPageView res = UITools.CreateObject<UISupportPageView>(_Parent, _ID);
		res.Create(_Rect, _SupportName, _Questions);
		return res;
	}

	#endregion

	#region private properties

	Rect TitleRect
	{
		get { return new Rect(0f, 0f, RectInLCS.width - 100f, STANDARD_MARGIN); }
	}

	#endregion

	#region public methods

	protected override void DoEnable()
	{
		base.DoEnable();
		if (m_PageScroll.IsNotNULL())
		{
			m_PageScroll.ResetMoves();
			// Reselects the first check item among the scroll's children each time the page is
			// enabled.
			foreach (var uiNode in m_PageScroll.Movable.GetChilds())
			{
				if (uiNode is UISupportCheckItem)
				{
					OnQuestionSelected(uiNode as UISupportCheckItem);
					break;
				}
			}
		}
	}

	protected override void DoDisable()
	{
		//Should reset fields
		CleanAll();

		base.DoDisable();
	}

	void KeyboardRectChanged(Rect _Rect)
	{
		Rect rect = RectInLCS;

		// Shrinks the visible height to the space above the keyboard, capped at the page's own
		// height.
		rect.height = Mathf.Min(_Rect.y - RectInWCS.y, RectInLCS.height);
		m_PageScroll.Rect = rect;

		// Needs a selected item, then scrolls its text field into the reduced view.
		m_PageScroll.MoveTo(m_SelectedItem.TextField, false);
	}

	public void Create(Rect _Rect, string _SupportName, List<SupportItem> _Questions )
	{
		base.Create(_Rect);

		m_Questions = _Questions;
		m_SupportName = _SupportName;

		m_PageScroll = UIDraggable.Create(this, "draggable", RectInLCS, new Vector2(0f, 1f), false); 
		m_PageScroll.CanMoveWithRect = false;
		UIScrollView.Create(this, "scroll_view", RectInLCS, m_PageScroll, UIScrollView.Oreintation.Vertical);

		UIText.Create(m_PageScroll.Movable, "text", TitleRect, Language.Get("POKER_SUPPORT_CHOOSE"),UIRender.GetStyle("support_item_label"));
		for (int i = 0; i < m_Questions.Count; i++)
		{
			UISupportCheckItem item = UISupportCheckItem.Create(
			      _Parent : m_PageScroll.Movable,
			      _ID : "item",
			      _Rect : new Rect(50f, 0f, RectInLCS.width - 100f, STANDARD_MARGIN),
			      _Item : m_Questions[i],
			      _Selected : i == 0,
			      _OnSelected : OnQuestionSelected,
			      _SendAction : SendData,
			      _KeyboardRectChanged: KeyboardRectChanged
			 );
			// A resized item re-stacks every item below it.
			item.OnChangeSize += UpdatePageViewRects;
			m_PageViews.Add(item);
		}
		if (m_PageViews.Count > 0 && m_PageViews[0].IsNotNULL())
		{
			OnQuestionSelected(m_PageViews[0]);
		}
		UpdatePageViewRects();
	}

	void UpdatePageViewRects()
	{
		// Stacking starts under the 48 high title with 10 between items; two 48 high items sit at
		// 48 and 106.
		float offset = TitleRect.yMax;
		foreach (UISupportCheckItem pageView in m_PageViews)
		{
			if (pageView.IsNotNULL())
			{
				pageView.Offset = new Vector2(50f, offset);
				offset += ITEM_OFFSET + pageView.RectInLCS.height;
			}
		}

		if (m_PageScroll.IsNotNULL())
		{
			// Grows the movable content to enclose the stacked items so the scroll range matches
			// them.
			m_PageScroll.Movable.ApplyBoundChildRectToSelf();
		}
	}

	#endregion

	#region private methods

	void SendData(string _question, string _comment, Dictionary<string, string> _attaches)
	{
		StopCoroutine("SendDataCor");
		StartCoroutine(SendDataCor(_question, _comment, _attaches));
	}

	IEnumerator SendDataCor(string _question, string _comment, Dictionary<string, string> _attaches)
	{
		// Shows the processing overlay; every path that ends the request removes it.
		UIProcessing.Instantiate();

		// Waiting for connection
		do
		{
			// Checks once per frame until the game client reports a connection.
			yield return new WaitForEndOfFrame();
		}
		while(!GameClient.instance.IsConnected);
		
		string path = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/form", AppConfig.SUPPORT_DOMAIN_NAME);
		
		string internetReachability = string.Empty;
		switch (Application.internetReachability)
		{
			case NetworkReachability.NotReachable:
				internetReachability = "NotReachable";
				break;
			case NetworkReachability.ReachableViaLocalAreaNetwork:
				internetReachability = "ReachableViaLocalAreaNetwork";
				break;
			case NetworkReachability.ReachableViaCarrierDataNetwork:
				internetReachability = "ReachableViaCarrierDataNetwork";

				break;
		}
		
		WWWForm form = new WWWForm();
		form.AddField("token",			Account.instance.AuthToken);
		form.AddField("account_id",		Account.instance.ID.ToString());
		form.AddField("project",		HWUtils.getBundleDisplayName());
		form.AddField("category",		m_SupportName);
		form.AddField("app_version",	HWUtils.getBundleVersion());
		form.AddField("os_version",		WWW.EscapeURL(HWUtils.getOSVersion()));
		form.AddField("device_model",	SystemInfo.deviceModel);
		form.AddField("language",		Language.Current);
		form.AddField("bundle_id",		HWUtils.getBundleIdentifier());
		form.AddField("question",		Language.Get(_question));
		form.AddField("question_key",	_question);
		form.AddField("connection",		internetReachability);
		
		if (_attaches.Count > 0)
		{
			foreach (var item in _attaches)
			{
				// Each image is capped at an equal share of 1048576 bytes; with two attachments
				// each may use 524288.
				byte[] imageScreenshot = Utility.LoadImageFromFile(item.Value, 1048576 / _attaches.Count);
				if (imageScreenshot != null)
				{
					form.AddBinaryData( item.Key, imageScreenshot, item.Key, "image/jpeg");
				}
				else
				{
					// If any image fails to load, nothing is sent and an error dialog is shown.
					UIProcessing.DestroyInstance();
					OnCantAddScreenshot();
					yield break;
				}
			}
		}
		
		// The comment is the last field added, after any images.
		form.AddField("comment",	_comment);
		
		HttpManager.POST(
			"support request",
			path,			
			form,
			(HttpManager.Request www) =>
			{
				// Runs whether or not the request succeeded, removing the overlay and clearing
				// every item.
				UIProcessing.DestroyInstance();
				CleanAll();
			},
			hasAttach: _attaches.Count > 0
		);
	}
	
	void OnCantAddScreenshot()
	{
		UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Get("CANNOT_LOAD_FILE"), true, UIDialog.BehaviourType.HideIfHidden);
		StatisticManager.LogErrorMessage("CANNOT_LOAD_FILE");
	}

	void OnQuestionSelected(UISupportCheckItem _Item)
	{
		// True when the item that was already selected is picked again.
		bool selectNewValue = m_SelectedItem.IsEqual(_Item);
		m_SelectedItem = _Item;

		// Stores the item's position before toggling, so any shift caused by the toggle can be
		// scrolled back.
		Vector2 offset = _Item.Offset;
		foreach (UISupportCheckItem pageView in m_PageViews)
		{
			if (pageView.IsNotNULL())
			{
				pageView.Toggled = _Item.IsEqual(pageView);
				// Only the selected item keeps the size-change subscription; every other item
				// loses it here.
				pageView.OnChangeSize -= Item_OnSizeChanged;
			}
		}

		if (m_PageScroll.IsNotNULL())
		{
			m_PageScroll.MoveBy(offset - _Item.Offset, true);
			m_PageScroll.RestrictWithinBounds(false);
			if (!selectNewValue)
			{
				// Scrolls to the item only when a different item was picked.
				m_PageScroll.MoveTo(_Item, false);
			}
			_Item.OnChangeSize += Item_OnSizeChanged;
		}
	}

	void Item_OnSizeChanged()
	{
		// Keeps the selected item's text field in view as the item grows or shrinks.
		m_PageScroll.MoveTo(m_SelectedItem.TextField, false);
	}

	void CleanAll()
	{
		foreach (UISupportCheckItem pageView in m_PageViews)
		{
			if (pageView.IsNotNULL())
			{
				pageView.Clear();
			}
		}
	}
	#endregion
}
