using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A playing card of the poker table (board card, pocket card, card of a combination): face
/// (style named after the card, e.g. "AceHearts") or back ("card_back"), flipped open and closed
/// with a short turn, dimmed for cards outside the hand and highlighted for cards in it. The
/// card's rect is placed by its centre.
/// </summary>
public class UIPokerCard : UINode
{
	#region Nested types

	/// <summary>What the card shows.</summary>
	public enum CardState { Empty, Showing, Shown, Hiding }

	#endregion

	#region Constants

	public const string BACK_STYLE = "card_back";
	public const string HIGHLIGHT_STYLE = "card_highlight";

	private static readonly Color DIM_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);
	private const float HIGHLIGHT_PULSE_TIME = 0.6f;

	#endregion

	#region Fields

	private UINode m_Pivot;
	private UIImage m_Face;
	private UIImage m_Back;
	private UIImage m_Highlight;
	private CardInfo m_Card;
	private CardState m_State = CardState.Empty;
	private bool m_Dimmed;
	private bool m_Highlighted;
	private Coroutine m_Animation;

	#endregion

	#region Properties

	/// <summary>The card shown (the last one set while closed).</summary>
	public CardInfo Card { get { return m_Card; } }

	/// <summary>What the card shows now.</summary>
	public CardState State { get { return m_State; } }

	/// <summary>The card is dimmed.</summary>
	public bool Dimmed { get { return m_Dimmed; } }

	/// <summary>The card is highlighted.</summary>
	public bool Highlighted { get { return m_Highlighted; } }

	/// <summary>The open card's face, for the screen print.</summary>
	public override string DisplayText { get { return m_State == CardState.Shown && m_Card != null ? m_Card.ToString() : string.Empty; } }

	#endregion

	#region Creation

	/// <summary>Makes a closed card centred on the rect's position.</summary>
	public static UIPokerCard Create(UINode _Group, Rect _Rect)
	{
		UIPokerCard card = UITools.CreateObject<UIPokerCard>(_Group, "PokerCard");
		card.Create(_Rect);
		card.Build();
		return card;
	}

	private void Build()
	{
		Rect inner = InnerRect;
		m_Pivot = UINode.Create(this, "pivot", new Rect(0f, 0f, 0f, 0f), false);
		m_Back = UIImage.Create(m_Pivot, "back", inner, UIRender.GetStyle(BACK_STYLE));
		m_Highlight = UIImage.Create(m_Pivot, "highlight", inner, UIRender.GetStyle(HIGHLIGHT_STYLE));
		m_Highlight.gameObject.SetActive(false);
		ShowSide(false);
	}

	private Rect InnerRect
	{
		get { return new Rect(-RectInLCS.width / 2f, -RectInLCS.height / 2f, RectInLCS.width, RectInLCS.height); }
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		Rect inner = InnerRect;
		if (m_Back.IsNotNULL()) m_Back.Rect = inner;
		if (m_Face.IsNotNULL()) m_Face.Rect = inner;
		if (m_Highlight.IsNotNULL()) m_Highlight.Rect = inner;
	}

	#endregion

	#region Card

	/// <summary>Shows that card open at once.</summary>
	public void SetCard(CardInfo _Card)
	{
		StopAnimation();
		SetFace(_Card);
		m_State = _Card != null ? CardState.Shown : CardState.Empty;
		ShowSide(_Card != null);
		SetTurn(1f);
	}

	/// <summary>Turns the card open after the delay (the card set by SetCard or ChangeCard).</summary>
	public void OpenCard(SoundStore _Sounds, float _Time, float _Delay = 0f)
	{
		if (m_Card == null)
			return;
		StartAnimation(Flip(true, _Sounds, _Time, _Delay, null));
	}

	/// <summary>Turns the card over to its back after the delay.</summary>
	public void CloseCard(SoundStore _Sounds, float _Time, float _Delay = 0f)
	{
		if (m_State == CardState.Empty || m_State == CardState.Hiding)
			return;
		StartAnimation(Flip(false, _Sounds, _Time, _Delay, null));
	}

	/// <summary>Shows the back at once and forgets the card.</summary>
	public void CloseCardImmediate()
	{
		StopAnimation();
		m_State = CardState.Empty;
		ShowSide(false);
		SetTurn(1f);
		DisableDim();
		DisableHighlight();
	}

	/// <summary>Turns the card to another one: closes it if open, then opens the new card after the delay.</summary>
	public void ChangeCard(CardInfo _Card, SoundStore _Sounds, float _Time, float _Delay = 0f)
	{
		StartAnimation(Change(_Card, _Sounds, _Time, _Delay));
	}

	#endregion

	#region Dim and highlight

	public void EnableDim()
	{
		m_Dimmed = true;
		Color = DIM_COLOR;
	}

	public void DisableDim()
	{
		m_Dimmed = false;
		Color = UnityEngine.Color.white;
	}

	public void EnableHighlight()
	{
		m_Highlighted = true;
		if (m_Highlight.IsNotNULL())
			m_Highlight.gameObject.SetActive(true);
	}

	public void DisableHighlight()
	{
		m_Highlighted = false;
		if (m_Highlight.IsNotNULL())
			m_Highlight.gameObject.SetActive(false);
		transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>Highlights the card with a short pulse.</summary>
	public void animateHighlight()
	{
		EnableHighlight();
		StartCoroutine(Pulse());
	}

	#endregion

	#region Animation

	private void StartAnimation(IEnumerator _Routine)
	{
		StopAnimation();
		if (gameObject.activeInHierarchy)
			m_Animation = StartCoroutine(_Routine);
		else
			Finish(_Routine);
	}

	/// <summary>Runs an animation to its end at once (the card is not shown, so no frames run for it).</summary>
	private static void Finish(IEnumerator _Routine)
	{
		int guard = 0;
		while (_Routine.MoveNext() && guard++ < 1000)
		{
		}
	}

	private void StopAnimation()
	{
		if (m_Animation != null)
			StopCoroutine(m_Animation);
		m_Animation = null;
	}

	private IEnumerator Change(CardInfo _Card, SoundStore _Sounds, float _Time, float _Delay)
	{
		if (m_State == CardState.Shown || m_State == CardState.Showing)
		{
			IEnumerator close = Flip(false, _Sounds, _Time, 0f, null);
			while (close.MoveNext())
				yield return close.Current;
		}
		SetFace(_Card);
		IEnumerator open = Flip(true, _Sounds, _Time, _Delay, null);
		while (open.MoveNext())
			yield return open.Current;
	}

	private IEnumerator Flip(bool _Open, SoundStore _Sounds, float _Time, float _Delay, Action _Done)
	{
		m_State = _Open ? CardState.Showing : CardState.Hiding;

		float start = Time.time;
		while (Time.time - start < _Delay)
			yield return null;

		if (_Sounds != null)
			_Sounds.PlaySfx2D(_Open ? "CardOpen" : "CardClose");

		float half = Mathf.Max(_Time, 0.01f) / 2f;
		start = Time.time;
		while (Time.time - start < half)
		{
			SetTurn(1f - (Time.time - start) / half);
			yield return null;
		}

		ShowSide(_Open);
		start = Time.time;
		while (Time.time - start < half)
		{
			SetTurn((Time.time - start) / half);
			yield return null;
		}
		SetTurn(1f);

		m_State = _Open ? CardState.Shown : CardState.Empty;
		m_Animation = null;
		if (_Done != null)
			_Done();
	}

	private IEnumerator Pulse()
	{
		float start = Time.time;
		while (Time.time - start < HIGHLIGHT_PULSE_TIME)
		{
			float s = 1f + 0.15f * Mathf.Sin(Mathf.PI * (Time.time - start) / HIGHLIGHT_PULSE_TIME);
			transform.localScale = new Vector3(s, s, 1f);
			yield return null;
		}
		transform.localScale = new Vector3(1f, 1f, 1f);
	}

	#endregion

	#region Helpers

	private void SetFace(CardInfo _Card)
	{
		m_Card = _Card;
		if (m_Face.IsNotNULL())
			m_Face.Remove();
		m_Face = null;
		if (_Card != null && m_Pivot.IsNotNULL())
		{
			m_Face = UIImage.Create(m_Pivot, "face", InnerRect, UIRender.GetStyle(_Card.ToString()));
			m_Face.gameObject.SetActive(m_State == CardState.Shown);
		}
	}

	private void ShowSide(bool _Face)
	{
		if (m_Face.IsNotNULL())
			m_Face.gameObject.SetActive(_Face);
		if (m_Back.IsNotNULL())
			m_Back.gameObject.SetActive(!_Face);
	}

	/// <summary>The card's turn: 1 flat, 0 seen edge-on.</summary>
	private void SetTurn(float _Value)
	{
		if (m_Pivot.IsNotNULL())
			m_Pivot.transform.localScale = new Vector3(Mathf.Clamp01(_Value), 1f, 1f);
	}

	#endregion
}
