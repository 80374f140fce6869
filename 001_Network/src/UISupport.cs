/*
 * Splits the support screen into a 290 wide category list on the left and a clipped content area
 * on the right. The right side holds a welcome text until a category is picked. Picking a category
 * calls CreateSupportView. That method builds the page for the category on first use, caches it in
 * m_SupportPages and shows only that page. Re-enabling the screen returns it to the welcome state.
 * Question lists come from m_SupportStrings, which Create fills before any page can be built.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class UISupport : UINode
{
	#region instance fields

	UINode						m_Content;
	UIObjectsList				m_CategoriesList;
	UIText						m_WelcomeText;

	/// <summary>
	/// Pages built so far, keyed by category; each is created once and only toggled on or off after
	/// that.
	/// </summary>
	Dictionary<SupportType, UINode>		m_SupportPages	  = new Dictionary<SupportType, UINode>();
	/// <summary>
	/// Questions for each category that uses a question page; Complain has no entry because its
	/// page uses a single text.
	/// </summary>
	Dictionary<SupportType, List<SupportItem>>  m_SupportStrings = new Dictionary<SupportType, List<SupportItem>>();

	#endregion

	#region static methods

	public static UISupport Create(UINode _Parent, string _ID, Rect _Rect)
	{
		UISupport res = UITools.CreateObject<UISupport>(_Parent, _ID);
		res.Create(_Rect);
		return res;
	}

	#endregion

	#region public methods

	protected override void DoEnable()
	{
		base.DoEnable();

		// Returns to the welcome state on enable: welcome text on, every cached page off, list
		// reloaded.
		if (m_WelcomeText.IsNotNULL())
		{
			m_WelcomeText.gameObject.SetActive(true);
		}

		if (m_SupportPages != null)
		{
			foreach (KeyValuePair<SupportType, UINode> page in m_SupportPages)
			{
				if (page.Value.IsNotNULL())
				{
					page.Value.gameObject.SetActive(false);
				}
			}
		}

		if (m_CategoriesList.IsNotNULL())
		{
			m_CategoriesList.SearchAgainUsingLastQuery();
		}
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		// Must run before the category list exists, since selecting a category reads these lists.
		InitializeSupportStrings();

		// The content area starts at x 290, right of the list, and is 5 narrower than the
		// remaining width.
		m_Content = UINode.Create(this, "support_page", new Rect(290f, 0f, _Rect.width - 295f, _Rect.height), false);
		m_Content.EnableAttribute(UIAttributeClipping.ID, true);

		m_CategoriesList = UIObjectsList.Create(this, "support_types_view", new Rect(0f, 0f, 290f, _Rect.height),
			(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response) =>
			{
				if (_Response != null)
				{
					// Ignores the query text and always answers with the same four categories in
					// this order.
					_Response(new ArrayList() { SupportType.Finance, SupportType.Technical, SupportType.Profile, SupportType.Complain }, _QueryID, _Reset);
				}
			},
			(UINode _Group, string _Background, object _Item, int _Index) =>
			{
				// Each category row is 96 high and as wide as the list.
				return UISupportCategoryView.Create(_Group, "support_category", new Rect(0f, 0f, _Group.RectInLCS.width, 96f), (SupportType)_Item, _Background);
			},
			new UIObjectsList.SingleSelector(
			   	_EnableDeselect : false,
			   	_Handler : CreateSupportView
		      ),"table_cell_toggle", "table_cell_empty");

		m_CategoriesList.EnableAttribute(UIAttributeClipping.ID, true);

		m_CategoriesList.SearchAgainUsingLastQuery();

		// Created after the list and on top of the content area, covering it until a category is
		// chosen.
		m_WelcomeText = UIText.Create(m_Content, "welcome", m_Content.RectInLCS, Language.Get("WELCOME_TO_SUPPORT"), UIRender.GetStyle("support_welcome"));
	}

	#endregion

	#region private methods

	void CreateSupportView(object _Type)
	{
		SupportType type = (SupportType)_Type;

		// Pages are built lazily on first selection and reused afterwards.
		if (!m_SupportPages.ContainsKey(type))
		{
			switch (type)
			{
			case SupportType.Finance:
			case SupportType.Technical:
			case SupportType.Profile:
				{
					List<SupportItem> questions;
					m_SupportStrings.TryGetValue(type, out questions);

					if (questions != null)
					{
						// The enum name becomes the page's support name; UISupportPageView sends
						// it as the form's category.
						m_SupportPages.Add(type, UISupportPageView.Create(m_Content, "support_page", m_Content.RectInLCS, Enum.GetName(typeof(SupportType), _Type), questions));
					}
					else
					{
						// No page is cached in this case, so a later selection of the same type
						// tries again.
						Print.LogError("I don't have questions for type: " + type);
					}
				}
				break;

			case SupportType.Complain:
				m_SupportPages.Add(type, UISupportComplainPage.Create(m_Content, "complain", m_Content.RectInLCS, Language.Get("POKER_SUPPORT_COMPLAINMENT")));
				break;
			}
		}

		foreach (KeyValuePair<SupportType, UINode> page in m_SupportPages)
		{
			if (page.Value.IsNotNULL())
			{
				// Only the page for the selected type stays active; every other cached page is
				// hidden.
				page.Value.gameObject.SetActive(page.Key.Equals(_Type));
			}
		}
		if (m_WelcomeText.IsNotNULL())
		{
			m_WelcomeText.gameObject.SetActive(false);
		}
	}

	void InitializeSupportStrings()
	{
		// Dictionary.Add throws on a duplicate key, so this may run only once per instance.
		m_SupportStrings.Add(SupportType.Finance, new List<SupportItem>()
		{
			new SupportItem("POKER_SUPPORT_FINANCE_0", "POKER_SUPPORT_HINT_1", SupportQuestionType.WithDescription),
			new SupportItem("POKER_SUPPORT_FINANCE_1", "POKER_SUPPORT_HINT_2", SupportQuestionType.WithDescription),
			new SupportItem("POKER_SUPPORT_FINANCE_2", "POKER_SUPPORT_HINT_3", SupportQuestionType.WithDescription),
			new SupportItem("POKER_SUPPORT_FINANCE_3", "POKER_SUPPORT_HINT_4", SupportQuestionType.Frequently),
			new SupportItem("POKER_SUPPORT_FINANCE_4", "POKER_SUPPORT_HINT_5", SupportQuestionType.Frequently),
			new SupportItem("POKER_SUPPORT_FINANCE_5", "POKER_SUPPORT_HINT_1", SupportQuestionType.WithDescription),
			new SupportItem("POKER_SUPPORT_OTHER", "POKER_SUPPORT_HINT_7", SupportQuestionType.WithDescription),
		});

		m_SupportStrings.Add(SupportType.Technical, new List<SupportItem>()
		{
			new SupportItem("POKER_SUPPORT_TECHNICAL_0", "POKER_SUPPORT_HINT_8", SupportQuestionType.WithDescription),
			new SupportItem("POKER_SUPPORT_TECHNICAL_1", "POKER_SUPPORT_HINT_9", SupportQuestionType.WithDescription),
			new SupportItem("POKER_SUPPORT_TECHNICAL_2", string.Empty, SupportQuestionType.SendbuttonOnly),
			new SupportItem("POKER_SUPPORT_TECHNICAL_3", string.Empty, SupportQuestionType.SendbuttonOnly),
			new SupportItem("POKER_SUPPORT_TECHNICAL_4", "POKER_SUPPORT_HINT_7", SupportQuestionType.WithDescription),
			new SupportItem("POKER_SUPPORT_TECHNICAL_6", string.Empty, SupportQuestionType.SendbuttonOnly),
			new SupportItem("POKER_SUPPORT_TECHNICAL_5", "POKER_SUPPORT_HINT_7", SupportQuestionType.WithDescription)
		});

		m_SupportStrings.Add(SupportType.Profile, new List<SupportItem>()
		{
			new SupportItem("POKER_SUPPORT_PROFILE_5", string.Empty, SupportQuestionType.SendbuttonOnly),
			new SupportItem("POKER_SUPPORT_PROFILE_6", string.Empty, SupportQuestionType.SendbuttonOnly),
			new SupportItem("POKER_SUPPORT_PROFILE_7", string.Empty, SupportQuestionType.SendbuttonOnly),
			new SupportItem("POKER_SUPPORT_PROFILE_8", string.Empty, SupportQuestionType.SendbuttonOnly),
			new SupportItem("POKER_SUPPORT_PROFILE_9", string.Empty, SupportQuestionType.SendbuttonOnly),
			new SupportItem("POKER_SUPPORT_PROFILE_10", "POKER_SUPPORT_HINT_13", SupportQuestionType.Frequently),
			new SupportItem("POKER_SUPPORT_PROFILE_11", "POKER_SUPPORT_HINT_14", SupportQuestionType.Frequently),
			new SupportItem("POKER_SUPPORT_PROFILE_12", "POKER_SUPPORT_HINT_15", SupportQuestionType.WithDescription)
		});
	}

	#endregion
}
