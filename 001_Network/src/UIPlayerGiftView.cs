using System;
using UnityEngine;

/// <summary>
/// The gift a player shows next to the avatar at a table: a picture named after the gift's type
/// (blank when the skin has none), mirrored for seats on the right side.
/// </summary>
public class UIPlayerGiftView : UINode
{
	#region Fields

	private Gift m_Gift;
	private bool m_Flip;
	private UIImage m_Image;

	#endregion

	#region Properties

	/// <summary>The gift shown; null shows nothing.</summary>
	public Gift Gift
	{
		get { return m_Gift; }
		set
		{
			m_Gift = value;
			Refresh();
		}
	}

	/// <summary>The picture is mirrored (seats on the right).</summary>
	public bool Flip
	{
		get { return m_Flip; }
		set
		{
			m_Flip = value;
			Vector3 scale = transform.localScale;
			scale.x = m_Flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
			transform.localScale = scale;
		}
	}

	#endregion

	#region Creation

	public static UIPlayerGiftView Create(UINode _Group, string _ID, Rect _Rect, Gift _Gift)
	{
		UIPlayerGiftView view = UITools.CreateObject<UIPlayerGiftView>(_Group, _ID);
		view.Create(_Rect);
		view.Gift = _Gift;
		return view;
	}

	#endregion

	#region Methods

	private void Refresh()
	{
		if (m_Image.IsNotNULL())
			m_Image.Remove();
		m_Image = null;

		if (m_Gift == null || string.IsNullOrEmpty(m_Gift.TypeID))
			return;

		m_Image = UIImage.Create(this, "gift_image", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), UIRender.GetStyle("gift_" + m_Gift.TypeID));
	}

	#endregion
}
