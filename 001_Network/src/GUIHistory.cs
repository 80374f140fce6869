/*
 * Keeps a roulette table's history of winning cells and per-category counters, and draws them on
 * text meshes as a vertical column or a horizontal strip, depending on the table's current
 * animation state. Init loads the history and counters from the table statistics, then AddNumber
 * extends them and sets the m_Update flag. Update then calls UpdateView once, which rebuilds the
 * text for the current view type. A coroutine started by AutoSwitch cycles the types Normal →
 * Percentage → Total → Normal on timers, and manual ChangeType calls restart that timer. A
 * letter-by-letter title animation (the Roulettist type) is shown first and is dismissed by the
 * first new number or by a switch to the horizontal layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/History")]
public class GUIHistory : MonoBehaviour
{
	/// <summary>
	/// Arguments for the RestoreStatistic coroutine: the type to switch to, the delay, the Manual
	/// flag passed on to ChangeType, and whether to move to the next type instead of Type.
	/// </summary>
	private class SwitchState
	{
		public ViewType Type { get; set; }

		public float Time { get; set; }

		public bool Manual { get; set; }

		public bool AutoSwitchType { get; set; }
	}

	/// <summary>
	/// Values are used as indices: ChangeType wraps them modulo 3, and the dots indicator shows 1 +
	/// value.
	/// </summary>
	public enum ViewType
	{
		Normal = 0,
		Percentage = 1,
		Total = 2,
		Qty = 3,
		Roulettist = 4
	}

	private const float AMERICAN_HORIZONTAL_STATS_OFFSET = -2.75f;

	private const float DEFAULT_2_CHANCE_RATE = 15f;

	private const float CHANGE_2_REPEAT_RATE = 3f;

	private const float REPEAT_2_DEFAULT_RATE = 2f;

	private const float RESTORE_TIME = 10f;

	private const float ROULETTIST_SHOW_TIME = 2.5f;

	/// <summary>
	/// Vertical column text; both layouts use rich-text color tags to color each cell's number.
	/// </summary>
	public TextMesh m_Lines;

	public TextMesh m_LinesHorizontalEuro;

	public TextMesh m_LinesHorizontalAmerican;

	public GameObject m_Page;

	public GameObject m_RepeatBlack;

	public GameObject m_RepeatRed;

	public GameObject m_RepeatBlack_Horizontal;

	public GameObject m_RepeatRed_Horizontal;

	public TextMesh m_Roulettist;

	public TextMesh m_Roulettist2;

	public GUIDots m_Dots;

	/// <summary>
	/// Character budget for a horizontal row on European tables; MaxHorizontalChars adds 18 for
	/// American tables.
	/// </summary>
	private int m_MaxHorizontalChars = 41;

	private Roulette m_Roulette;

	/// <summary>
	/// Redraw flag: Update only rebuilds the text while it is set, and UpdateView clears it before
	/// drawing so drawing code can set it again to ask for another frame.
	/// </summary>
	private bool m_Update;

	/// <summary>
	/// Winning cells, oldest first; the views read the newest entries from the end.
	/// </summary>
	private List<CellType> m_History = new List<CellType>();

	/// <summary>
	/// Time.time at Init; the Roulettist reveal animation is timed from this value.
	/// </summary>
	private float m_StartTime;

	/// <summary>
	/// True while the title animation is active, so DisableRoulettist only acts once per
	/// activation.
	/// </summary>
	private bool m_ShowRoulettist = true;

	/// <summary>
	/// Title text built in Awake, one colored letter per line; empty until Awake runs.
	/// </summary>
	private string m_RoulettistText = string.Empty;

	private ViewType m_Type;

	/// <summary>
	/// Counters feed the Percentage view; each percentage divides one counter by m_Total.
	/// </summary>
	private int m_BlacksQty;

	private int m_RedsQty;

	private int m_EvensQty;

	private int m_OddsQty;

	private int m_LowQty;

	private int m_HighQty;

	private int m_ZerosQty;

	private int m_DZerosQty;

	private int m_Total;

	/// <summary>
	/// The American mesh is used only when a Roulette was found and its table is American;
	/// otherwise the European mesh is used.
	/// </summary>
	private TextMesh LinesHorizontal
	{
		get
		{
			return (!ExtensionUINode.IsNotNULL(m_Roulette) || (m_Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) ? m_LinesHorizontalEuro : m_LinesHorizontalAmerican;
		}
	}

	/// <summary>
	/// The layout follows the table animation: DEFAULT draws vertically, VOICE_LESS horizontally,
	/// and any other state hides the history (see UpdateView).
	/// </summary>
	private bool IsVertical
	{
		get
		{
			return m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.DEFAULT;
		}
	}

	private bool IsHorizontal
	{
		get
		{
			return m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS;
		}
	}

	private int MaxLines_Vertical
	{
		get
		{
			return 18;
		}
	}

	private int MinLines_Vertical
	{
		get
		{
			return 13;
		}
	}

	/// <summary>
	/// Counts how many of the newest entries fit in one horizontal row. Walking from newest to
	/// oldest, an entry between Number1 and Number10 costs 2 characters and any other costs 3,
	/// minus 1 when its color differs from the previous entry's. The loop runs while the count is
	/// at or under MaxHorizontalChars, so the entry that crosses the limit is still counted.
	/// Example: newest red 5 costs 2 - 1 = 1 (previous is Unknown), then red 7 costs 2, giving 3.
	/// </summary>
	private int MaxLines_Horizontal
	{
		get
		{
			int historyIndex = 0;
			int charCount = 0;
			CellColor previousColor = CellColor.Unknown;
			for (historyIndex = m_History.Count - 1; charCount <= MaxHorizontalChars && historyIndex >= 0; historyIndex--)
			{
				CellColor currentColor = Cell.GetCellColor(m_History[historyIndex]);
				bool sameColor = previousColor == currentColor;
				if (m_History[historyIndex] >= CellType.Number1 && m_History[historyIndex] <= CellType.Number10)
				{
					charCount += 2;
					if (!sameColor)
					{
						charCount--;
					}
				}
				else
				{
					charCount += 3;
					if (!sameColor)
					{
						charCount--;
					}
				}
				previousColor = currentColor;
			}
			// historyIndex ends one below the oldest entry consumed, so this yields the number of
			// entries consumed; for a history that fits entirely it is Count.
			return m_History.Count - historyIndex - 1;
		}
	}

	/// <summary>
	/// Finds how many red or black entries fill a Total-view row up to MinHorizontalChars. Each
	/// cell is padded to 3 when either color's cell at the same position is outside
	/// Number1..Number10, else to 2. The result is the lower of the two stop positions; a color
	/// whose row never reaches the width keeps Count - 1 as its stop.
	/// </summary>
	private int MinLines_Horizontal
	{
		get
		{
			List<CellType> redCells = new List<CellType>();
			List<CellType> blackCells = new List<CellType>();
			for (int historyIndex = m_History.Count - 1; historyIndex >= 0; historyIndex--)
			{
				CellColor cellColor = Cell.GetCellColor(m_History[historyIndex]);
				if (cellColor == CellColor.Red)
				{
					redCells.Add(m_History[historyIndex]);
				}
				if (cellColor == CellColor.Black)
				{
					blackCells.Add(m_History[historyIndex]);
				}
			}
			string redRow = string.Empty;
			int redStopIndex = m_History.Count - 1;
			for (int i = 0; i < redCells.Count; i++)
			{
				// Positions past the end of a list count as narrow, so only the other color
				// decides the width there.
				bool redIsNarrow = redCells.Count <= i || (redCells.Count > i && redCells[i] >= CellType.Number1 && redCells[i] <= CellType.Number10);
				bool blackIsNarrow = blackCells.Count <= i || (blackCells.Count > i && blackCells[i] >= CellType.Number1 && blackCells[i] <= CellType.Number10);
				redRow += Cell.TypeToString(redCells[i]).PadRight((!redIsNarrow || !blackIsNarrow) ? 3 : 2);
				if (redRow.Length >= MinHorizontalChars)
				{
					redStopIndex = i;
					break;
				}
			}
			string blackRow = string.Empty;
			int blackStopIndex = m_History.Count - 1;
			for (int j = 0; j < blackCells.Count; j++)
			{
				bool redIsNarrow = redCells.Count <= j || (redCells.Count > j && redCells[j] >= CellType.Number1 && redCells[j] <= CellType.Number10);
				bool blackIsNarrow = blackCells.Count <= j || (blackCells.Count > j && blackCells[j] >= CellType.Number1 && blackCells[j] <= CellType.Number10);
				blackRow += Cell.TypeToString(blackCells[j]).PadRight((!redIsNarrow || !blackIsNarrow) ? 3 : 2);
				if (blackRow.Length >= MinHorizontalChars)
				{
					blackStopIndex = j;
					break;
				}
			}
			return Mathf.Min(blackStopIndex, redStopIndex);
		}
	}

	private int MaxHorizontalChars
	{
		get
		{
			// American tables get 18 more characters: 41 becomes 59.
			return ((m_Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) ? m_MaxHorizontalChars : (m_MaxHorizontalChars + 18);
		}
	}

	private int MinHorizontalChars
	{
		get
		{
			// Target width of Total-view rows: 33 on European tables, 51 on American.
			return MaxHorizontalChars - 8;
		}
	}

	/// <summary>
	/// Must run after Awake, because it reads m_Roulette for the table statistics; it rebuilds all
	/// state from those statistics.
	/// </summary>
	public void Init()
	{
		StatInfo stat = (m_Roulette.Session.Table as RouletteTableInfo).State.Stat;
		m_History.Clear();
		if (stat.LastTypes != null)
		{
			foreach (CellType lastType in stat.LastTypes)
			{
				m_History.Add(lastType);
			}
		}
		m_BlacksQty = stat.BlacksQty;
		m_RedsQty = stat.RedsQty;
		m_EvensQty = stat.EvensQty;
		m_OddsQty = stat.OddsQty;
		m_LowQty = stat.LowQty;
		m_HighQty = stat.HighQty;
		m_ZerosQty = stat.ZerosQty;
		m_DZerosQty = stat.DZerosQty;
		// Every non-zero number is counted as either low or high, so this sum equals the number of
		// spins, as AddNumber's per-spin increment does.
		m_Total = m_HighQty + m_LowQty + m_ZerosQty + m_DZerosQty;
		// Starts in the title animation; SwitchToType sets m_ShowRoulettist so a later
		// DisableRoulettist can leave it.
		SwitchToType(ViewType.Roulettist, false);
		if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
		{
			foreach (GameObject dot in m_Dots.m_Dots)
			{
				dot.transform.position = new Vector3(dot.transform.position.x + -1.375f, dot.transform.position.y, dot.transform.position.z);
			}
			// On American tables the dots indicator is moved left and stretched horizontally,
			// matching the wider horizontal rows.
			m_Dots.transform.position -= new Vector3(1.4f, 0f, 0f);
			m_Dots.transform.localScale = new Vector3(1.5f * m_Dots.transform.lossyScale.x, m_Dots.transform.lossyScale.y, m_Dots.transform.lossyScale.z);
		}
		// renderQueue is set on the shared materials, so every renderer using those materials
		// draws in queue 3001.
		m_Roulettist.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		m_Roulettist2.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		m_Lines.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		m_LinesHorizontalEuro.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		m_LinesHorizontalAmerican.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		// Resets the reveal clock; UpdateForVerticalState waits one second after this before
		// showing letters.
		m_StartTime = Time.time;
		m_Update = true;
		// With m_Type still Roulettist, AutoSwitch only stops running coroutines and starts no
		// timer.
		AutoSwitch(true);
	}

	/// <summary>
	/// Appends one winning cell and updates the counters the same way Init derives them. Zero and
	/// double zero count only as zeros. Any other number is low when 18 or under, high otherwise,
	/// and even or odd. Red and black are counted from the cell color independently of these.
	/// </summary>
	public void AddNumber(CellType _Cell)
	{
		// The first result ends the title animation; this also switches to Normal and arms the
		// 15-second timer to Percentage.
		DisableRoulettist();
		m_History.Add(_Cell);
		m_Update = true;
		CellColor cellColor = Cell.GetCellColor(_Cell);
		if (cellColor == CellColor.Black)
		{
			m_BlacksQty++;
		}
		if (cellColor == CellColor.Red)
		{
			m_RedsQty++;
		}
		if (_Cell == CellType.Number0)
		{
			m_ZerosQty++;
		}
		else if (_Cell == CellType.Number00)
		{
			m_DZerosQty++;
		}
		else
		{
			int cellNumber = Cell.TypeToInt(_Cell);
			if (cellNumber <= 18)
			{
				m_LowQty++;
			}
			else if (cellNumber > 18)
			{
				m_HighQty++;
			}
			if (cellNumber % 2 == 0)
			{
				m_EvensQty++;
			}
			else
			{
				m_OddsQty++;
			}
		}
		m_Total++;
	}

	/// <summary>
	/// Repeats bets on the black cells currently shown by the Total view. Duplicates are removed,
	/// keeping the newest-first order. Nothing happens when there is no black cell, when neither
	/// layout is active, or when no control round exists.
	/// </summary>
	public void RepeatBlack(UIEvent _Event)
	{
		List<CellType> redCells = null;
		List<CellType> blackCells = null;
		// The helper replaces both lists with new ones, so the null starting values are never
		// read.
		RetriveRedAndBlackForTotalMode(ref redCells, ref blackCells);
		if (blackCells.Count > 0)
		{
			List<CellType> distinctCells = new List<CellType>();
			foreach (CellType item in blackCells)
			{
				if (!distinctCells.Contains(item))
				{
					distinctCells.Add(item);
				}
			}
			if (m_Roulette.CurrControlRound != null)
			{
				m_Roulette.CurrControlRound.RepeatCells(distinctCells);
			}
		}
	}

	/// <summary>
	/// Same as RepeatBlack, using the red cells of the Total view.
	/// </summary>
	public void RepeatRed(UIEvent _Event)
	{
		List<CellType> redCells = null;
		List<CellType> blackCells = null;
		RetriveRedAndBlackForTotalMode(ref redCells, ref blackCells);
		if (redCells.Count > 0)
		{
			List<CellType> distinctCells = new List<CellType>();
			foreach (CellType item in redCells)
			{
				if (!distinctCells.Contains(item))
				{
					distinctCells.Add(item);
				}
			}
			if (m_Roulette.CurrControlRound != null)
			{
				m_Roulette.CurrControlRound.RepeatCells(distinctCells);
			}
		}
	}

	/// <summary>
	/// Manual advance to the next type, used by the page button.
	/// </summary>
	public void ChangeType()
	{
		ChangeType(-1, true);
	}

	/// <summary>
	/// Switches to type _Index modulo 3, or to the type after the current one when _Index is -1.
	/// Only Normal, Percentage and Total are reachable here. The timer is rearmed only when the
	/// requested index differs from the current type; -1 always counts as different.
	/// </summary>
	public void ChangeType(int _Index, bool _Manual)
	{
		bool isHorizontal = IsHorizontal;
		bool isDifferentType = _Index != (int)m_Type;
		if (_Index == -1)
		{
			// Cycles Normal → Percentage → Total → Normal; from Roulettist (4), (4 + 1) % 3 lands
			// on Total.
			SwitchToType((ViewType)((int)(m_Type + 1) % 3), isHorizontal);
		}
		else
		{
			SwitchToType((ViewType)(_Index % 3), isHorizontal);
		}
		if (isDifferentType)
		{
			AutoSwitch(_Manual);
		}
		m_Update = true;
	}

	/// <summary>
	/// _ManualUpdate forces a redraw even when nothing set m_Update.
	/// </summary>
	public void UpdateView(bool _ManualUpdate = false)
	{
		if (m_Update || _ManualUpdate)
		{
			// Cleared before drawing so the Roulettist reveal can set it again and get redrawn
			// next frame.
			m_Update = false;
			if (IsVertical)
			{
				SetVerticalView();
			}
			else if (IsHorizontal)
			{
				SetHorizontalView();
			}
			else
			{
				DisableView();
			}
		}
	}

	/// <summary>
	/// Draws first, then reapplies the type with the vertical repeat buttons and shows only the
	/// vertical elements.
	/// </summary>
	public void SetVerticalView()
	{
		UpdateForVerticalState();
		SwitchToType(m_Type, false);
		m_Page.SetActive(true);
		m_Lines.gameObject.SetActive(true);
		LinesHorizontal.gameObject.SetActive(false);
		m_Dots.SetVisibility(false);
	}

	public void SetHorizontalView()
	{
		UpdateForHorizontalState();
		// Reapplies the current type so the Total view shows the horizontal repeat buttons instead
		// of the vertical ones.
		SwitchToType(m_Type, true);
		m_Page.SetActive(false);
		m_Lines.gameObject.SetActive(false);
		LinesHorizontal.gameObject.SetActive(true);
		m_Dots.SetVisibility(true);
		// The horizontal layout has no title animation; if it was active, this switches to Normal
		// and sets m_Update, so the next frame draws Normal.
		DisableRoulettist();
	}

	public void DisableView()
	{
		m_Page.SetActive(false);
		m_RepeatBlack.SetActive(false);
		m_RepeatRed.SetActive(false);
		m_Lines.gameObject.SetActive(false);
		LinesHorizontal.gameObject.SetActive(false);
		m_RepeatBlack_Horizontal.SetActive(false);
		m_RepeatRed_Horizontal.SetActive(false);
		m_Dots.SetVisibility(false);
		DisableRoulettist();
	}

	/// <summary>
	/// The page button and both pairs of repeat buttons, in that order.
	/// </summary>
	public GameObject[] GetHistoryButtons()
	{
		return new GameObject[5] { m_Page.gameObject, m_RepeatBlack.gameObject, m_RepeatRed.gameObject, m_RepeatBlack_Horizontal.gameObject, m_RepeatRed_Horizontal.gameObject };
	}

	/// <summary>
	/// Guarded by m_ShowRoulettist, so the nested SwitchToType(Normal) call below cannot re-enter
	/// this block. Leaving the title always lands on Normal with the automatic 15-second timer.
	/// </summary>
	public void DisableRoulettist()
	{
		if (m_ShowRoulettist)
		{
			m_ShowRoulettist = false;
			m_Roulettist.text = string.Empty;
			m_Roulettist2.text = string.Empty;
			m_Update = true;
			m_Type = ViewType.Normal;
			SwitchToType(ViewType.Normal, false);
			AutoSwitch(false);
		}
	}

	/// <summary>
	/// Forces the Normal view and restarts its automatic cycle toward Percentage.
	/// </summary>
	public void ShowBetsStatistics()
	{
		DisableRoulettist();
		m_Type = ViewType.Normal;
		SwitchToType(ViewType.Normal, false);
		AutoSwitch(false);
	}

	/// <summary>
	/// Builds the title text: each letter is wrapped in a red tag on its own line, and half of the
	/// unused lines out of 14 are added on top. Example: the 10-letter word gets (14 - 10) / 2 = 2
	/// leading newlines, the 8-letter word gets 3.
	/// </summary>
	private void Awake()
	{
		m_Roulette = UnityEngine.Object.FindObjectOfType<Roulette>();
		string word = ((!AppConfig.IS_TANGO) ? "ROULETTIST" : "ROULETTE");
		foreach (char letter in word)
		{
			m_RoulettistText = m_RoulettistText + "<color=\"red\">" + letter + "</color>\n";
		}
		for (int j = 0; j < (14 - word.Length) / 2; j++)
		{
			m_RoulettistText = "\n" + m_RoulettistText;
		}
		m_Roulettist.text = m_RoulettistText;
		m_Roulettist2.text = m_RoulettistText;
	}

	/// <summary>
	/// Draws at most once per frame, and only when something flagged a change.
	/// </summary>
	private void Update()
	{
		if (m_Update)
		{
			UpdateView();
		}
	}

	/// <summary>
	/// Collects the red and black cells of the Total view, newest first, into fresh lists. The
	/// newest maxLines entries are scanned, and scanning stops once either color reaches minLines.
	/// Vertical example: at most 18 entries, stopping when one color has 13. Green cells are
	/// skipped but still use up the window. Both lists stay empty when neither layout is active or
	/// the history is empty.
	/// </summary>
	private void RetriveRedAndBlackForTotalMode(ref List<CellType> _RedCells, ref List<CellType> _BlkCells)
	{
		_RedCells = new List<CellType>();
		_BlkCells = new List<CellType>();
		int minLines = 0;
		int maxLines = 0;
		if (IsVertical)
		{
			minLines = MinLines_Vertical;
			maxLines = MaxLines_Vertical;
		}
		else
		{
			if (!IsHorizontal)
			{
				return;
			}
			minLines = MinLines_Horizontal;
			maxLines = MaxLines_Horizontal;
		}
		if (m_History.Count == 0)
		{
			return;
		}
		for (int historyIndex = m_History.Count - 1; historyIndex >= Mathf.Max(0, m_History.Count - maxLines); historyIndex--)
		{
			CellColor cellColor = Cell.GetCellColor(m_History[historyIndex]);
			if (cellColor == CellColor.Red)
			{
				_RedCells.Add(m_History[historyIndex]);
			}
			if (cellColor == CellColor.Black)
			{
				_BlkCells.Add(m_History[historyIndex]);
			}
			if (minLines <= _RedCells.Count || minLines <= _BlkCells.Count)
			{
				break;
			}
		}
	}

	private void UpdateForHorizontalState()
	{
		// The text is cleared first, so a Total view with an empty history shows nothing.
		LinesHorizontal.text = string.Empty;
		string redRow = string.Empty;
		string greenRow = string.Empty;
		string blackRow = string.Empty;
		int maxEntries = MaxLines_Horizontal;
		// Normal: three rows (red, green, black). Each entry is written in its color's row and
		// replaced by spaces of the same width in the other two rows, so entries line up as
		// columns in time order. Example: red 5 then red 7 gives a red row "5 7" and three spaces
		// in each other row.
		if (m_Type == ViewType.Normal)
		{
			string numberText = string.Empty;
			string replacement = " ";
			string pattern = ".";
			string separator = " ";
			CellColor previousColor = CellColor.Unknown;
			string padding = string.Empty;
			string coloredText = string.Empty;
			for (int i = Mathf.Max(0, m_History.Count - maxEntries); i < m_History.Count; i++)
			{
				switch (Cell.GetCellColor(m_History[i]))
				{
				case CellColor.Red:
					// Padding spaces from TypeToString and the Get*Text helpers are stripped so
					// the column width is set only by the separator logic.
					numberText = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
					coloredText = GetLText(numberText).Replace(" ", string.Empty);
					// A space separates two consecutive entries of the same color; a color change
					// needs no separator, since the entries sit on different rows.
					if (previousColor == CellColor.Red)
					{
						numberText = separator + numberText;
						coloredText = separator + coloredText;
					}
					redRow += coloredText;
					// The pattern "." turns every character into a space, matching the visible
					// width of numberText including its separator.
					padding = new Regex(pattern).Replace(numberText, replacement);
					greenRow += padding;
					blackRow += padding;
					previousColor = CellColor.Red;
					break;
				case CellColor.Green:
					numberText = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
					coloredText = GetMText(numberText).Replace(" ", string.Empty);
					if (previousColor == CellColor.Green)
					{
						numberText = separator + numberText;
						coloredText = separator + coloredText;
					}
					greenRow += coloredText;
					padding = new Regex(pattern).Replace(numberText, replacement);
					blackRow += padding;
					redRow += padding;
					previousColor = CellColor.Green;
					break;
				case CellColor.Black:
					numberText = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
					coloredText = GetRText(numberText).Replace(" ", string.Empty);
					if (previousColor == CellColor.Black)
					{
						numberText = separator + numberText;
						coloredText = separator + coloredText;
					}
					blackRow += coloredText;
					padding = new Regex(pattern).Replace(numberText, replacement);
					redRow += padding;
					greenRow += padding;
					previousColor = CellColor.Black;
					break;
				}
			}
			LinesHorizontal.text = redRow + "\n" + greenRow + "\n" + blackRow;
		}
		else if (m_Type == ViewType.Total)
		{
			if (m_History.Count > 0)
			{
				List<CellType> redCells = new List<CellType>();
				List<CellType> blackCells = new List<CellType>();
				RetriveRedAndBlackForTotalMode(ref redCells, ref blackCells);
				string redTotals = string.Empty;
				for (int j = 0; j < redCells.Count; j++)
				{
					bool redIsNarrow = redCells.Count <= j || (redCells.Count > j && redCells[j] >= CellType.Number1 && redCells[j] <= CellType.Number10);
					bool blackIsNarrow = blackCells.Count <= j || (blackCells.Count > j && blackCells[j] >= CellType.Number1 && blackCells[j] <= CellType.Number10);
					redTotals = Cell.TypeToString(redCells[j]).PadRight(redIsNarrow && blackIsNarrow ? 2 : 3) + redTotals;
				}
				string blackTotals = string.Empty;
				for (int k = 0; k < blackCells.Count; k++)
				{
					bool redIsNarrow = redCells.Count <= k || (redCells.Count > k && redCells[k] >= CellType.Number1 && redCells[k] <= CellType.Number10);
					bool blackIsNarrow = blackCells.Count <= k || (blackCells.Count > k && blackCells[k] >= CellType.Number1 && blackCells[k] <= CellType.Number10);
					blackTotals = Cell.TypeToString(blackCells[k]).PadRight(redIsNarrow && blackIsNarrow ? 2 : 3) + blackTotals;
				}
				redTotals = redTotals.PadLeft(MinHorizontalChars);
				blackTotals = blackTotals.PadLeft(MinHorizontalChars);
				LinesHorizontal.text = GetLText(redTotals) + "\n\n" + GetRText(blackTotals);
			}
		}
		else if (m_Type == ViewType.Percentage)
		{
			int cellWidth = (((m_Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) ? 16 : 25);
			int blackPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_BlacksQty / (float)m_Total * 100f) : 0);
			int redPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_RedsQty / (float)m_Total * 100f) : 0);
			int evenPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_EvensQty / (float)m_Total * 100f) : 0);
			int oddPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_OddsQty / (float)m_Total * 100f) : 0);
			int highPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_HighQty / (float)m_Total * 100f) : 0);
			int lowPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_LowQty / (float)m_Total * 100f) : 0);
			int zeroPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_ZerosQty / (float)m_Total * 100f) : 0);
			PutString(LinesHorizontal, "BLACK " + blackPercent + "%", TextAlignment.Left, cellWidth, false);
			PutString(LinesHorizontal, "ODD " + oddPercent + "%", TextAlignment.Left, cellWidth, false);
			PutString(LinesHorizontal, "ZERO " + zeroPercent + "%", TextAlignment.Left, cellWidth);
			PutString(LinesHorizontal, "RED " + redPercent + "%", TextAlignment.Left, cellWidth, false);
			PutString(LinesHorizontal, "BIG " + highPercent + "%", TextAlignment.Left, cellWidth, false);
			if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
			{
				int doubleZeroPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_DZerosQty / (float)m_Total * 100f) : 0);
				PutString(LinesHorizontal, "DZERO " + doubleZeroPercent + "%", TextAlignment.Left, cellWidth);
			}
			else
			{
				PutString(LinesHorizontal, string.Empty, TextAlignment.Left, cellWidth);
			}
			PutString(LinesHorizontal, "EVEN " + evenPercent + "%", TextAlignment.Left, cellWidth, false);
			PutString(LinesHorizontal, "SMALL " + lowPercent + "%", TextAlignment.Left, cellWidth, false);
		}
	}

	/// <summary>
	/// Builds the vertical column text for the current type. The Roulettist type is drawn into the
	/// two title meshes instead of m_Lines.
	/// </summary>
	private void UpdateForVerticalState()
	{
		m_Lines.text = string.Empty;
		if (m_Type == ViewType.Roulettist)
		{
			// The title ends with a newline, so the split has an empty last element. The 10-letter
			// word gives 2 + 10 + 1 = 13 parts, revealed at 2.5 / 13 ≈ 0.19 s each starting one
			// second after Init. At 1 s after that, floor(1.0 / 0.19) = 5 parts show.
			string[] wordLines = m_RoulettistText.Split('\n');
			float secondsPerLine = ROULETTIST_SHOW_TIME / (float)wordLines.Length;
			float revealStartTime = m_StartTime + 1f;
			float elapsed = Time.time - revealStartTime;
			if (elapsed >= 0f)
			{
				int visibleLines = Mathf.Min(wordLines.Length, Mathf.FloorToInt(elapsed / secondsPerLine));
				StringBuilder stringBuilder = new StringBuilder();
				// Appends the last visibleLines parts, so the text grows by taking in more of the
				// title's tail as time passes.
				for (int lineFromEnd = visibleLines - 1; lineFromEnd >= 0; lineFromEnd--)
				{
					stringBuilder.Append(string.Format("{0}\n", wordLines[wordLines.Length - 1 - lineFromEnd]));
				}
				m_Roulettist.text = stringBuilder.ToString();
				m_Roulettist2.text = m_Roulettist.text;
				if (visibleLines != wordLines.Length)
				{
					// Asks for another frame until every line is shown; this keeps Update
					// redrawing during the animation.
					m_Update = true;
				}
			}
			else
			{
				m_Roulettist.text = string.Empty;
				m_Roulettist2.text = m_Roulettist.text;
				m_Update = true;
			}
		}
		else if (m_Type == ViewType.Normal)
		{
			for (int i = 0; i < MaxLines_Vertical - m_History.Count; i++)
			{
				m_Lines.text += "\n";
			}
			for (int j = Mathf.Max(0, m_History.Count - MaxLines_Vertical); j < m_History.Count; j++)
			{
				CellColor cellColor = Cell.GetCellColor(m_History[j]);
				m_Lines.text = string.Concat(m_Lines.text, (cellColor != CellColor.Red) ? "  " : GetLText(Cell.TypeToString(m_History[j])), (cellColor != CellColor.Green) ? " " : GetMText(Cell.TypeToString(m_History[j])), (cellColor != CellColor.Black) ? "  " : GetRText(Cell.TypeToString(m_History[j])), "\n");
			}
		}
		else if (m_Type == ViewType.Total)
		{
			if (m_History.Count > 0)
			{
				List<CellType> redCells = new List<CellType>();
				List<CellType> blackCells = new List<CellType>();
				RetriveRedAndBlackForTotalMode(ref redCells, ref blackCells);
				for (int k = 0; k < Mathf.Max(0, MinLines_Vertical - Mathf.Max(redCells.Count, blackCells.Count)); k++)
				{
					m_Lines.text += "\n";
				}
				for (int row = Mathf.Max(redCells.Count, blackCells.Count) - 1; row >= 0; row--)
				{
					m_Lines.text = m_Lines.text + ((row >= redCells.Count) ? "  " : GetLText(Cell.TypeToString(redCells[row]))) + " " + ((row >= blackCells.Count) ? "  " : GetRText(Cell.TypeToString(blackCells[row]))) + "\n";
				}
			}
		}
		else if (m_Type == ViewType.Percentage)
		{
			int blackPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_BlacksQty / (float)m_Total * 100f) : 0);
			int redPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_RedsQty / (float)m_Total * 100f) : 0);
			int evenPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_EvensQty / (float)m_Total * 100f) : 0);
			int oddPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_OddsQty / (float)m_Total * 100f) : 0);
			int highPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_HighQty / (float)m_Total * 100f) : 0);
			int lowPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_LowQty / (float)m_Total * 100f) : 0);
			int zeroPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_ZerosQty / (float)m_Total * 100f) : 0);
			string format = "%";
			PutString(m_Lines, "BLACK", TextAlignment.Left, 5);
			PutString(m_Lines, blackPercent + format, TextAlignment.Right, 4);
			PutString(m_Lines, "RED", TextAlignment.Left, 5);
			PutString(m_Lines, redPercent + format, TextAlignment.Right, 4);
			PutString(m_Lines, "EVEN", TextAlignment.Left, 5);
			PutString(m_Lines, evenPercent + format, TextAlignment.Right, 4);
			PutString(m_Lines, "ODD", TextAlignment.Left, 5);
			PutString(m_Lines, oddPercent + format, TextAlignment.Right, 4);
			PutString(m_Lines, "BIG", TextAlignment.Left, 5);
			PutString(m_Lines, highPercent + format, TextAlignment.Right, 4);
			PutString(m_Lines, "SMALL", TextAlignment.Left, 5);
			PutString(m_Lines, lowPercent + format, TextAlignment.Right, 4);
			PutString(m_Lines, "ZERO", TextAlignment.Left, 5);
			PutString(m_Lines, zeroPercent + format, TextAlignment.Right, 4);
			if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
			{
				int doubleZeroPercent = ((m_Total != 0) ? Mathf.FloorToInt((float)m_DZerosQty / (float)m_Total * 100f) : 0);
				PutString(m_Lines, "DZERO", TextAlignment.Left, 5);
				PutString(m_Lines, doubleZeroPercent + format, TextAlignment.Right, 4);
			}
			else
			{
				PutString(m_Lines, string.Empty, TextAlignment.Left, 5);
				PutString(m_Lines, string.Empty, TextAlignment.Left, 4);
			}
		}
	}

	/// <summary>
	/// Sets the type and shows the repeat buttons only for Total, choosing the pair that matches
	/// the layout. The dots indicator and the page button are then updated to match.
	/// </summary>
	private void SwitchToType(ViewType _Type, bool _Horizontal)
	{
		m_Type = _Type;
		switch (_Type)
		{
		case ViewType.Normal:
		case ViewType.Percentage:
			m_RepeatRed.SetActive(false);
			m_RepeatBlack.SetActive(false);
			m_RepeatRed_Horizontal.SetActive(false);
			m_RepeatBlack_Horizontal.SetActive(false);
			// If the title flag is set, this nested call resets m_Type to Normal before the dots
			// index below is computed.
			DisableRoulettist();
			break;
		case ViewType.Total:
			m_RepeatBlack.SetActive(!_Horizontal);
			m_RepeatRed.SetActive(!_Horizontal);
			m_RepeatRed_Horizontal.SetActive(_Horizontal);
			m_RepeatBlack_Horizontal.SetActive(_Horizontal);
			DisableRoulettist();
			break;
		case ViewType.Roulettist:
			m_RepeatRed.SetActive(false);
			m_RepeatBlack.SetActive(false);
			m_RepeatRed_Horizontal.SetActive(false);
			m_RepeatBlack_Horizontal.SetActive(false);
			// Only sets the flag; the title text is drawn by UpdateForVerticalState.
			m_ShowRoulettist = true;
			break;
		}
		m_Dots.CurrDotIndex = 1 + (int)m_Type;
		m_Page.GetComponent<GUIStatisticButton>().SetType(_Type);
	}

	/// <summary>
	/// Pads to 2 characters and colors red: the left column of the vertical layout.
	/// </summary>
	private string GetLText(string _Text)
	{
		return string.Format("<color=red>{0}</color>", ExpandStringToLength(_Text, 2, TextAlignment.Left));
	}

	/// <summary>
	/// Pads to 1 character and colors lime: the middle (green) column.
	/// </summary>
	private string GetMText(string _Text)
	{
		return string.Format("<color=lime>{0}</color>", ExpandStringToLength(_Text, 1, TextAlignment.Left));
	}

	/// <summary>
	/// Pads to 2 characters and colors yellow: the black column.
	/// </summary>
	private string GetRText(string _Text)
	{
		return string.Format("<color=yellow>{0}</color>", ExpandStringToLength(_Text, 2, TextAlignment.Left));
	}

	/// <summary>
	/// Pads with spaces on the right (Left) or on the left (any other alignment) up to _Length;
	/// tabs are not counted, and longer text is never cut.
	/// </summary>
	private string ExpandStringToLength(string _Text, int _Length, TextAlignment _Align)
	{
		string paddedText = _Text;
		if (_Align == TextAlignment.Left)
		{
			for (int currentLength = paddedText.Replace("\t", string.Empty).Length; currentLength < _Length; currentLength++)
			{
				paddedText += " ";
			}
		}
		else
		{
			for (int currentLength = paddedText.Replace("\t", string.Empty).Length; currentLength < _Length; currentLength++)
			{
				paddedText = " " + paddedText;
			}
		}
		return paddedText;
	}

	private void PutString(TextMesh _Mesh, int _Number, TextAlignment _Align, int _AreaLength = 5, bool newLine = true)
	{
		PutString(_Mesh, _Number.ToString(), _Align, _AreaLength, newLine);
	}

	/// <summary>
	/// Pads the text to _AreaLength, then colors it by position: characters 0-1 red, character 2
	/// lime, the rest yellow. The padded text must be at least 3 characters long for the Substring
	/// calls to succeed.
	/// </summary>
	private void PutString(TextMesh _Mesh, string _Text, TextAlignment _Align, int _AreaLength = 5, bool newLine = true)
	{
		_Text = ExpandStringToLength(_Text, _AreaLength, _Align);
		string redPart = _Text.Substring(0, 2);
		string greenPart = _Text.Substring(2, 1);
		string yellowPart = _Text.Substring(3, _Text.Length - 3);
		_Mesh.text = _Mesh.text + GetLText(redPart) + GetMText(greenPart) + GetRText(yellowPart) + ((!newLine) ? string.Empty : "\n");
	}

	/// <summary>
	/// Waits the stored delay, then switches either to the next type (-1) or to the stored type.
	/// </summary>
	private IEnumerator RestoreStatistic(SwitchState _State)
	{
		yield return new WaitForSeconds(_State.Time);
		ChangeType(_State.AutoSwitchType ? (-1) : ((int)_State.Type), _State.Manual);
	}

	/// <summary>
	/// Cancels any pending timer, then arms the next one for the current type. Automatic chain:
	/// Normal waits 15 s, then goes to Percentage. Percentage waits 3 s, then goes to Total. Total
	/// waits 2 s, then goes to Normal with Manual set, so no further timer starts. A manual
	/// Percentage or Total returns after 10 s, and a manual Normal stays.
	/// </summary>
	private void AutoSwitch(bool _ManualSwitch)
	{
		// StopAllCoroutines stops every coroutine on this component, not only the timers started
		// here.
		StopAllCoroutines();
		switch (m_Type)
		{
		case ViewType.Percentage:
		{
			float delay = ((!_ManualSwitch) ? CHANGE_2_REPEAT_RATE : RESTORE_TIME);
			StartCoroutine("RestoreStatistic", new SwitchState
			{
				Type = ((!_ManualSwitch) ? ViewType.Total : ViewType.Normal),
				Time = delay,
				AutoSwitchType = false,
				Manual = _ManualSwitch
			});
			break;
		}
		case ViewType.Total:
		{
			float delay = ((!_ManualSwitch) ? REPEAT_2_DEFAULT_RATE : RESTORE_TIME);
			// Total always moves on to the next type, with Manual true. From Total that next type
			// is Normal, which then starts no timer.
			StartCoroutine("RestoreStatistic", new SwitchState
			{
				Type = ViewType.Normal,
				Time = delay,
				AutoSwitchType = true,
				Manual = true
			});
			break;
		}
		case ViewType.Normal:
			if (!_ManualSwitch)
			{
				StartCoroutine("RestoreStatistic", new SwitchState
				{
					Type = ViewType.Percentage,
					Time = DEFAULT_2_CHANCE_RATE,
					AutoSwitchType = false,
					Manual = _ManualSwitch
				});
			}
			break;
		}
	}
}
