/*
 * Shows one text inside a vertically draggable area and scrolls back to the start each time it is
 * enabled.
 */
using UnityEngine;

public class UISupportComplainPage : UINode
{
	#region instance fields

	UIDraggable			m_PageScroll;

	#endregion

	#region static methods

	public static UISupportComplainPage Create(UINode _Parent, string _ID, Rect _Rect, string _Text)
	{
		UISupportComplainPage res = UITools.CreateObject<UISupportComplainPage>(_Parent, _ID);
		res.Create(_Rect, _Text);
		return res;
	}

	#endregion

	#region public methods

	protected override void DoEnable()
	{
		base.DoEnable();
		// Discards any drag left over from an earlier visit to the page.
		if (m_PageScroll.IsNotNULL())
		{
			m_PageScroll.ResetMoves();
		}
	}

	public void Create(Rect _Rect, string _Text)
	{
		base.Create(_Rect);

		m_PageScroll = UIDraggable.Create(this, "draggable", _Rect, new Vector2(0f, 1f), false);

		// The text is inset 50 on each side inside the draggable's movable content.
		UIText.Create(m_PageScroll.Movable, "text", new Rect(50f, 50f, RectInLCS.width - 100f, 48f),
		   _Text,
		   UIRender.GetStyle("support_complain_text")
		);
	}

	#endregion
}
