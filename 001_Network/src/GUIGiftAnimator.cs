using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Flies a gift's picture from the giver's seat to the receiver's gift view at a table, then
/// lets the receiver's view show it.
/// </summary>
public class GUIGiftAnimator : UINode
{
	#region Constants

	private const float FLY_TIME = 0.8f;
	private const float GIFT_SIZE = 48f;

	#endregion

	#region Fields

	private Table m_Table;

	#endregion

	#region Properties

	/// <summary>Gifts still in the air.</summary>
	public int InFlight { get; private set; }

	#endregion

	#region Creation

	/// <summary>Makes the gift animator of that table, over the table's other nodes.</summary>
	public static GUIGiftAnimator Instantiate(Table _Table)
	{
		GUIGiftAnimator animator = UITools.CreateObject<GUIGiftAnimator>(_Table, "GUIGiftAnimator");
		animator.m_Table = _Table;
		animator.Create(_Table.RectInLCS);
		animator.IgnoreEvents = true;
		return animator;
	}

	#endregion

	#region Methods

	/// <summary>
	/// Flies a gift from the giver (0 = the table's centre) to each receiver; _Done runs when the
	/// last one landed.
	/// </summary>
	public void SendGift(ulong _FromID, ulong[] _ToIDs, UIStyle _GiftStyle, Action _Done)
	{
		if (_ToIDs == null || _ToIDs.Length == 0 || ExtensionUINode.IsNULL(m_Table))
		{
			if (_Done != null)
				_Done();
			return;
		}

		Rect from = new Rect(RectInWCS.center.x, RectInWCS.center.y, 0f, 0f);
		PlayerBase giver = m_Table.GetPlayerByID(_FromID);
		if (giver != null)
			m_Table.GetRectForPlayer(giver, ref from);

		int left = _ToIDs.Length;
		foreach (ulong id in _ToIDs)
		{
			UINode target = m_Table.GetGiftView(id);
			Rect to = ExtensionUINode.IsNotNULL(target) ? target.RectInWCS : from;
			StartCoroutine(Fly(from.center, to.center, _GiftStyle, () =>
			{
				left--;
				if (left == 0 && _Done != null)
					_Done();
			}));
		}
	}

	private IEnumerator Fly(Vector2 _From, Vector2 _To, UIStyle _Style, Action _Landed)
	{
		InFlight++;
		Vector2 origin = new Vector2(RectInWCS.x, RectInWCS.y);
		UINode gift = _Style != null
			? (UINode)UIImage.Create(this, "gift", new Rect(_From.x - origin.x - GIFT_SIZE / 2f, _From.y - origin.y - GIFT_SIZE / 2f, GIFT_SIZE, GIFT_SIZE), _Style)
			: UINode.Create(this, "gift", new Rect(_From.x - origin.x - GIFT_SIZE / 2f, _From.y - origin.y - GIFT_SIZE / 2f, GIFT_SIZE, GIFT_SIZE));

		float time = 0f;
		while (time < FLY_TIME && ExtensionUINode.IsNotNULL(gift))
		{
			time += m_Table.TimeProvider.deltaTime;
			Vector2 p = Vector2.Lerp(_From, _To, Mathf.SmoothStep(0f, 1f, time / FLY_TIME));
			gift.Rect = new Rect(p.x - origin.x - GIFT_SIZE / 2f, p.y - origin.y - GIFT_SIZE / 2f, GIFT_SIZE, GIFT_SIZE);
			yield return null;
		}

		if (ExtensionUINode.IsNotNULL(gift))
			gift.Remove();
		InFlight--;
		if (_Landed != null)
			_Landed();
	}

	#endregion
}
