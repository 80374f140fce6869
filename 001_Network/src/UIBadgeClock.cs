/*
 * Shows a countdown badge as two flipping tiles, one for hours and one for minutes, both computed
 * from m_Seconds. Create builds both tiles and writes the starting values. StartTickTack then runs
 * StartTime, which counts down one minute per real minute. When the formatted hours or minutes
 * text changes, that tile plays TickTack: Tick collapses it, then Tick expands it again. The
 * countdown stops once m_Seconds is no longer positive.
 */
using UnityEngine;
using System.Collections;

public class UIBadgeClock : UINode
{
	private const int TICK_ANIM_DURATION = 1;

	// Time variables
	double		m_Seconds;
	/// <summary>
	/// Text and container of each tile; StartTime rewrites the texts and animates the containers.
	/// </summary>
	UIText		m_HoursText;
	UIText		m_MinutsText;
	UINode		m_HoursContainer;
	UINode		m_MinutsContainer;

	////////////////////////////////////
	// Public
	////////////////////////////////////

	public static UIBadgeClock Create(UINode _Group, string _ID, Rect _Rect, double _Minutes)
	{
		UIBadgeClock item = UITools.CreateObject<UIBadgeClock>(_Group, _ID);
		item.Create(_Rect, _Minutes);
		return item;
	}

	/// <summary>
	/// Each call starts a further StartTime coroutine on top of any that is already running.
	/// </summary>
	public void StartTickTack(double _Seconds)
	{
		m_Seconds = _Seconds;
		StartCoroutine(StartTime());
	}

	public double Seconds
	{
		get { return m_Seconds; }
	}

	////////////////////////////////////
	// Private
	////////////////////////////////////

	private string GetHours()
	{
		double seconds = m_Seconds;
		// Whole hours truncated toward zero, so 3700 seconds gives "01".
		double wholeHrs = (int)(seconds / 3600);
		return wholeHrs.ToString("00");
	}

	private string GetMinuts()
	{
		double seconds = m_Seconds;
		double wholeHrs = (int)(seconds / 3600);
		// Takes whole minutes left after removing whole hours, so 3700 seconds gives (3700 - 3600)
		// / 60 = 1, shown as "01".
		return ((int)((seconds - wholeHrs * 60 * 60) / 60)).ToString("00");
	}

	private IEnumerator Tick(UINode _Node, float _Duration, bool _Collapse)
	{
		Transform ContainerTransform = _Node.transform;
		Vector3 Position = _Node.transform.localPosition;
		float CurrentTime = 0;
		Vector3 Target = new Vector3(1, _Collapse ? 0 : 1, 1);
		// Ends once the y scale reaches 0 when collapsing, or 1 when expanding.
		while (ContainerTransform.localScale.y > 0 && _Collapse || ContainerTransform.localScale.y < 1 && !_Collapse)
		{
			yield return null;
			// CurrentTime reaches 1 after _Duration seconds, and at that point Slerp returns
			// Target, so the loop always finishes.
			CurrentTime += Time.deltaTime / _Duration;
			ContainerTransform.localScale = Vector3.Slerp(ContainerTransform.localScale, Target, CurrentTime);
			// Shifts the node by half the height the scale removes, so it shrinks toward its
			// middle rather than its edge.
			float Diff = (_Node.Rect.height - _Node.Rect.height * ContainerTransform.localScale.y) * 0.5f;
			ContainerTransform.localPosition = new Vector3(Position.x, Position.y + Diff, Position.z);
		}

		// Restores the exact start position and final scale, discarding any drift left by the
		// interpolation.
		ContainerTransform.localPosition = Position;
		ContainerTransform.localScale = new Vector3(1, _Collapse ? 0 : 1, 1);
	}

	private IEnumerator StartTime()
	{
		while (m_Seconds > 0)
		{
			yield return new WaitForSeconds(60);

			// Texts are taken before and after the decrement so that only the tiles whose digits
			// change will animate; 3600 seconds becoming 3540 changes "01:00" to "00:59", so both
			// tiles flip.
			string Hours = GetHours();
			string Minuts = GetMinuts();

			m_Seconds -= 60;

			string NewHours = GetHours();
			string NewMinuts = GetMinuts();

			if (Hours != NewHours)
				StartCoroutine(TickTack(m_HoursContainer));

			if (Minuts != NewMinuts)
				StartCoroutine(TickTack(m_MinutsContainer));

			m_HoursText.Text = NewHours;
			m_MinutsText.Text = NewMinuts;
		}
	}

	private IEnumerator TickTack(UINode _Node)
	{
		// Runs the collapse and expand in order, each lasting 0.5 seconds.
		yield return StartCoroutine(Tick(_Node, 0.5f, true));
		yield return StartCoroutine(Tick(_Node, 0.5f, false));
	}

	private void Create(Rect _Rect, double _Seconds)
	{
		base.Create(_Rect);
		m_Seconds = _Seconds;
		Rect HoursRect = new Rect(10,7,32,32);
		m_HoursContainer = UINode.Create(this, "clock_hours", HoursRect, false);
		UIImage.Create(m_HoursContainer, "clock_bg", new Rect(0, 0, HoursRect.width, HoursRect.height), UIRender.GetStyle("store_item_clock_l_bg"), false);
		m_HoursText = UIText.Create(m_HoursContainer, "clock_text", new Rect(6f, -7, HoursRect.width - 6, HoursRect.height + 4), GetHours(), UIRender.GetStyle("store_item_clock_text"));

		Rect MinutsRect = new Rect(HoursRect.x + HoursRect.width + 3f, HoursRect.y, HoursRect.width, HoursRect.height);
		m_MinutsContainer = UINode.Create(this, "clock_minuts", MinutsRect, false);
		UIImage.Create(m_MinutsContainer, "clock_bg", new Rect(0, 0, MinutsRect.width, MinutsRect.height), UIRender.GetStyle("store_item_clock_r_bg"), false);
		m_MinutsText = UIText.Create(m_MinutsContainer, "clock_text", new Rect(0f, -7, MinutsRect.width - 6, MinutsRect.height + 4), GetMinuts(), UIRender.GetStyle("store_item_clock_text"));
	}
}
