using System;
using UnityEngine;

/// <summary>
/// The icon of an achievement: an optional background, the picture of the achievement (fetched
/// from the achievements' image host by AtlasManager), the corner badge of its rank (1..5) and,
/// when an action is given, a button over the whole icon. Setting Achievement rebuilds it.
/// </summary>
public class UIAchievementIcon : UINode
{
	#region Fields
	private AchievementDescr m_Achievement;
	private UIStyle m_BackgroundStyle;
	private Action m_Action;
	private UINode m_Content;
	#endregion

	#region Static
	/// <summary>
	/// Creates the icon of _Descr; _Action (may be null) runs on a tap.
	/// </summary>
	public static UIAchievementIcon Create(UINode _Group, string _ID, Rect _Rect, AchievementDescr _Descr, Action _Action)
	{
		return Create(_Group, _ID, _Rect, _Descr, null, _Action);
	}

	/// <summary>
	/// Creates the icon of _Descr over a background style (may be null); _Action (may be null) runs
	/// on a tap.
	/// </summary>
	public static UIAchievementIcon Create(UINode _Group, string _ID, Rect _Rect, AchievementDescr _Descr, UIStyle _Background, Action _Action = null)
	{
		UIAchievementIcon result = UITools.CreateObject<UIAchievementIcon>(_Group, _ID);
		result.Create(_Rect, _Descr, _Background, _Action);
		return result;
	}
	#endregion

	#region Properties
	/// <summary>
	/// The achievement shown; setting another rebuilds the icon.
	/// </summary>
	public AchievementDescr Achievement
	{
		get { return m_Achievement; }
		set
		{
			m_Achievement = value;
			Rebuild();
		}
	}

	/// <summary>The tap action (may be null).</summary>
	public Action Action
	{
		get { return m_Action; }
		set
		{
			m_Action = value;
			Rebuild();
		}
	}
	#endregion

	#region Public
	public void Create(Rect _Rect, AchievementDescr _Descr, UIStyle _Background, Action _Action)
	{
		base.Create(_Rect);

		m_Achievement = _Descr;
		m_BackgroundStyle = _Background;
		m_Action = _Action;
		Rebuild();
	}
	#endregion

	#region Private
	private void Rebuild()
	{
		if (m_Content.IsNotNULL())
		{
			m_Content.Remove();
		}

		Rect area = new Rect(0f, 0f, RectInLCS.width, RectInLCS.height);
		m_Content = UINode.Create(this, "content", area);

		if (m_BackgroundStyle != null)
		{
			UIImage.Create(m_Content, "background", area, m_BackgroundStyle);
		}

		if (m_Achievement != null)
		{
			UIStyle iconStyle = AtlasManager.instance != null && !string.IsNullOrEmpty(m_Achievement.Icon)
				? AtlasManager.instance.PrefetchAchievementIcon(m_Achievement.Icon)
				: UIRender.GetStyle("achievement");
			UIImage.Create(m_Content, "icon", area, iconStyle);

			// Ranks 1 to 5 have a badge in the top right quarter.
			if (m_Achievement.Rank > 0 && m_Achievement.Rank < 6)
			{
				UIImage rank = UIImage.Create(
					m_Content,
					"rank",
					new Rect(area.x + 0.5f * area.width, area.y, 0.5f * area.width, 0.5f * area.height),
					UIRender.GetStyle("achievement_corner_rank_" + m_Achievement.Rank));
				rank.IgnoreEvents = true;
			}
		}

		if (m_Action != null)
		{
			UIButton.Create(m_Content, "button", area, string.Empty, UIStyle.none, OnTap);
		}
	}

	private void OnTap()
	{
		if (m_Action != null)
		{
			m_Action();
		}
	}
	#endregion
}
