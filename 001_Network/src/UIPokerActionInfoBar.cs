using System;
using UnityEngine;

/// <summary>
/// The line over the board that tells the player, on their turn, what they may do: check or call
/// the amount, and raise from the minimum.
/// </summary>
public class UIPokerActionInfoBar : UINode
{
	#region Constants

	private const float BAR_WIDTH = 420f;
	private const float BAR_HEIGHT = 28f;

	#endregion

	#region Fields

	private UIImage m_Background;
	private UIText m_Text;

	#endregion

	#region Properties

	/// <summary>The text shown.</summary>
	public string Text { get { return m_Text.IsNotNULL() ? m_Text.Text : string.Empty; } }

	/// <summary>The bar is shown.</summary>
	public bool Shown { get { return gameObject.activeSelf; } }

	#endregion

	#region Creation

	/// <summary>Makes the bar (hidden text) over the board.</summary>
	public static UIPokerActionInfoBar Instantiate(UINode _Board)
	{
		UIPokerActionInfoBar bar = UITools.CreateObject<UIPokerActionInfoBar>(_Board, "PokerActionInfoBar");
		bar.Create(new Rect(-BAR_WIDTH / 2f, -130f, BAR_WIDTH, BAR_HEIGHT));
		bar.IgnoreEvents = true;
		bar.m_Background = UIImage.Create(bar, "background", new Rect(0f, 0f, BAR_WIDTH, BAR_HEIGHT), UIRender.GetStyle("poker_action_info_bar"));
		bar.m_Text = UIText.Create(bar, "text", new Rect(0f, 0f, BAR_WIDTH, BAR_HEIGHT), string.Empty, UIRender.GetStyle("poker_action_info_text"));
		return bar;
	}

	#endregion

	#region Methods

	/// <summary>Writes what the player may do: check (or call _Call), raise from _Raise (none when 0).</summary>
	public void RecalculateText(bool _CanCheck, long _Call, long _Raise)
	{
		string first = _CanCheck || _Call <= 0
			? Language.Get("POKER_PANEL_CHECK")
			: Language.Format("POKER_PANEL_CALL", _Call.ToDisplayCurrencyString(true));
		string text = _Raise > 0
			? first + " / " + Language.Get("POKER_PANEL_RAISE_DEFAULT") + " " + _Raise.ToDisplayCurrencyString(true)
			: first;

		if (m_Text.IsNotNULL())
			m_Text.Text = text;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	#endregion
}
