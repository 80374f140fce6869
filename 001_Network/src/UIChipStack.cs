using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pile of chip pictures on the poker table (a seat's stake, the pot paid to a winner): one
/// picture per chip style, stacked upwards, at most a given number of them. The pile moves as one
/// (from a player to the stake slot, from the stake to the pot, from the pot to the winner) and
/// can fade while it moves.
/// </summary>
public class UIChipStack : UINode
{
	#region Constants

	private const float CHIP_SIZE = 32f;
	private const float CHIP_STEP = 4f;
	private const float DEFAULT_MOVE_TIME = 0.5f;

	#endregion

	#region Fields

	private UINode m_Chips;
	private readonly List<UIImage> m_ChipImages = new List<UIImage>();
	private int m_MaxChips;
	private Coroutine m_Move;

	#endregion

	#region Properties

	/// <summary>
	/// The transform the chips hang on. At rest it stands at the stack's origin, so a point made
	/// local to it is also a position for it.
	/// </summary>
	public Transform ChipTransform { get { return m_Chips.IsNotNULL() ? m_Chips.transform : null; } }

	/// <summary>The number of chip pictures.</summary>
	public int Count { get { return m_ChipImages.Count; } }

	/// <summary>The styles of the chips, bottom first.</summary>
	public List<string> Styles { get; private set; }

	/// <summary>The pile is moving.</summary>
	public bool IsMoving { get { return m_Move != null; } }

	#endregion

	#region Creation

	/// <summary>Makes an empty pile at the rect that holds at most _MaxChips pictures.</summary>
	public static UIChipStack Create(UINode _Group, Rect _Rect, int _MaxChips)
	{
		UIChipStack stack = UITools.CreateObject<UIChipStack>(_Group, "ChipStack");
		stack.Create(_Rect);
		stack.m_MaxChips = Mathf.Max(1, _MaxChips);
		stack.m_Chips = UINode.Create(stack, "chips", new Rect(0f, 0f, 0f, 0f), false);
		stack.IgnoreEvents = true;
		stack.Styles = new List<string>();
		return stack;
	}

	#endregion

	#region Chips

	/// <summary>Puts chips of those styles on the pile (the last ones when there are too many).</summary>
	public void CreateChips(List<string> _Styles)
	{
		if (_Styles == null || m_Chips.IsNULL())
			return;

		int first = Mathf.Max(0, _Styles.Count - (m_MaxChips - m_ChipImages.Count));
		for (int i = first; i < _Styles.Count && m_ChipImages.Count < m_MaxChips; i++)
		{
			float y = -CHIP_STEP * m_ChipImages.Count;
			UIImage chip = UIImage.Create(m_Chips, "chip_" + m_ChipImages.Count, new Rect(-CHIP_SIZE / 2f, y - CHIP_SIZE / 2f, CHIP_SIZE, CHIP_SIZE), UIRender.GetStyle(_Styles[i]));
			m_ChipImages.Add(chip);
			Styles.Add(_Styles[i]);
		}
		m_Chips.SetAlpha(1f);
	}

	/// <summary>Takes every chip off the pile and puts it back at rest.</summary>
	public void DeleteChips()
	{
		StopMove();
		foreach (UIImage chip in m_ChipImages)
		{
			if (chip.IsNotNULL())
				chip.Remove();
		}
		m_ChipImages.Clear();
		if (Styles != null)
			Styles.Clear();
		Reset();
	}

	/// <summary>Stops a move and puts the pile back at rest, fully shown.</summary>
	public void Reset()
	{
		StopMove();
		if (m_Chips.IsNULL())
			return;
		m_Chips.transform.localPosition = Vector3.zero;
		m_Chips.SetAlpha(1f);
	}

	/// <summary>
	/// Moves the pile from _From to _To (positions of the chip transform) in _Time seconds. The
	/// pile starts at _StartAlpha and ends shown, or fades out with _FadeOut; with _DeleteAtEnd
	/// the chips are taken off when it arrives.
	/// </summary>
	public void MoveChips(Vector3 _From, Vector3 _To, float _StartAlpha = 1f, float _Time = DEFAULT_MOVE_TIME, bool _FadeOut = false, bool _DeleteAtEnd = false)
	{
		if (m_Chips.IsNULL())
			return;
		StopMove();
		if (!gameObject.activeInHierarchy)
		{
			Place(_To, _FadeOut ? 0f : 1f);
			if (_DeleteAtEnd)
				DeleteChips();
			return;
		}
		m_Move = StartCoroutine(Move(_From, _To, _StartAlpha, _Time, _FadeOut, _DeleteAtEnd));
	}

	private IEnumerator Move(Vector3 _From, Vector3 _To, float _StartAlpha, float _Time, bool _FadeOut, bool _DeleteAtEnd)
	{
		float endAlpha = _FadeOut ? 0f : 1f;
		float start = Time.time;
		float time = Mathf.Max(_Time, 0.01f);
		while (Time.time - start < time)
		{
			float t = Mathf.SmoothStep(0f, 1f, (Time.time - start) / time);
			Place(Vector3.Lerp(_From, _To, t), Mathf.Lerp(_StartAlpha, endAlpha, t));
			yield return null;
		}
		Place(_To, endAlpha);
		m_Move = null;
		if (_DeleteAtEnd)
			DeleteChips();
	}

	private void Place(Vector3 _Position, float _Alpha)
	{
		m_Chips.transform.localPosition = _Position;
		m_Chips.SetAlpha(_Alpha);
	}

	private void StopMove()
	{
		if (m_Move != null)
			StopCoroutine(m_Move);
		m_Move = null;
	}

	#endregion
}
