using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The balloon with the amount of a blackjack hand's bet (or insurance) over the player's chips.
/// It pops in (or shows at once), can be temporary (goes by itself after a while) and fades out
/// when the table takes it away.
/// </summary>
public class GUIStackValue : UINode
{
	#region Constants

	private const float WIDTH = 90f;
	private const float HEIGHT = 26f;
	private const float FADE_TIME = 0.25f;
	private const float TEMPORARY_TIME = 2f;

	#endregion

	#region Fields

	private UIImage m_Background;
	private UIText m_Text;
	private bool m_Disappearing;

	#endregion

	#region Properties

	/// <summary>The amount shown.</summary>
	public double CurrValue { get; private set; }

	/// <summary>The hand the amount belongs to.</summary>
	public int HandNumber { get; private set; }

	/// <summary>The amount is an insurance.</summary>
	public bool Insurance { get; private set; }

	#endregion

	#region Creation

	public static GUIStackValue Instantiate(UINode _Group, string _ID, Rect _Rect, double _Value, PlayerBlackjack _Player, int _Hand, Blackjack _Table, bool _Animated, bool _Temporary, bool _Insurance = false)
	{
		GUIStackValue value = UITools.CreateObject<GUIStackValue>(_Group, _ID);
		value.Create(_Group, _Rect, _Value, _Player, _Hand, _Table, _Animated, _Temporary, _Insurance);
		return value;
	}

	private void Create(UINode _Group, Rect _Rect, double _Value, PlayerBlackjack _Player, int _Hand, Blackjack _Table, bool _Animated, bool _Temporary, bool _Insurance)
	{
		CurrValue = _Value;
		HandNumber = _Hand;
		Insurance = _Insurance;

		// The balloon stands over the player's view, one step up per hand (insurance above them).
		Rect playerRect = new Rect(_Rect.center.x, _Rect.center.y, 0f, 0f);
		if (_Table.IsNotNULL() && _Player != null)
			_Table.GetRectForPlayer(_Player, ref playerRect);
		Vector2 origin = _Group.IsNotNULL() ? new Vector2(_Group.RectInWCS.x, _Group.RectInWCS.y) : Vector2.zero;
		float step = (_Insurance ? 2 : Mathf.Max(0, _Hand)) * (HEIGHT + 2f);
		base.Create(new Rect(playerRect.center.x - origin.x - WIDTH / 2f, playerRect.yMin - origin.y - HEIGHT - step, WIDTH, HEIGHT));
		IgnoreEvents = true;

		m_Background = UIImage.Create(this, "background", new Rect(0f, 0f, WIDTH, HEIGHT), UIRender.GetStyle(_Insurance ? "blackjack_insurance_value" : "blackjack_stack_value"));
		m_Text = UIText.Create(this, "value", new Rect(0f, 0f, WIDTH, HEIGHT), _Value.ToDisplayCurrencyString(true), UIRender.GetStyle("blackjack_stack_value_text"));

		if (_Animated && gameObject.activeInHierarchy)
			StartCoroutine(Fade(0f, 1f, null));
		if (_Temporary && gameObject.activeInHierarchy)
			StartCoroutine(GoLater());
	}

	#endregion

	#region Methods

	/// <summary>Fades the balloon out, then removes it.</summary>
	public void Disappear()
	{
		if (m_Disappearing)
			return;
		m_Disappearing = true;
		if (!gameObject.activeInHierarchy)
		{
			Remove();
			return;
		}
		StartCoroutine(Fade(1f, 0f, () => Remove()));
	}

	private IEnumerator GoLater()
	{
		float start = Time.time;
		while (Time.time - start < TEMPORARY_TIME)
			yield return null;
		Disappear();
	}

	private IEnumerator Fade(float _From, float _To, Action _Done)
	{
		float start = Time.time;
		while (Time.time - start < FADE_TIME)
		{
			SetAlpha(Mathf.Lerp(_From, _To, (Time.time - start) / FADE_TIME));
			yield return null;
		}
		SetAlpha(_To);
		if (_Done != null)
			_Done();
	}

	#endregion
}
