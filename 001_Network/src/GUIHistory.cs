using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Panel that shows recent spin history in several views (per-colour list, red/black totals,
/// percentages, intro word) for vertical or horizontal table layouts and cycles between them on
/// timers.
/// </summary>
[AddComponentMenu("GUI/Scripts/History")]
public class GUIHistory : MonoBehaviour
{
	private class SwitchState
	{
		public ViewType Type { get; set; }

		public float Time { get; set; }

		public bool Manual { get; set; }

		public bool AutoSwitchType { get; set; }
	}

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

	private int m_MaxHorizontalChars = 41;

	private Roulette m_Roulette;

	private bool m_Update;

	private List<CellType> m_History = new List<CellType>();

	private float m_StartTime;

	private bool m_ShowRoulettist = true;

	private string m_RoulettistText = string.Empty;

	private ViewType m_Type;

	private int m_BlacksQty;

	private int m_RedsQty;

	private int m_EvensQty;

	private int m_OddsQty;

	private int m_LowQty;

	private int m_HighQty;

	private int m_ZerosQty;

	private int m_DZerosQty;

	private int m_Total;

	private TextMesh LinesHorizontal
	{
		get
		{
			return (!ExtensionUINode.IsNotNULL(m_Roulette) || (m_Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) ? m_LinesHorizontalEuro : m_LinesHorizontalAmerican;
		}
	}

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

	private int MaxLines_Horizontal
	{
		get
		{
			int num = 0;
			int num2 = 0;
			CellColor cellColor = CellColor.Unknown;
			// Walks history from newest to oldest, adding each number's width until the character
			// budget is passed; one-digit numbers (1..10) count 2 columns and others 3, minus 1
			// when the colour changes because that number goes on a different row.
			for (num = m_History.Count - 1; num2 <= MaxHorizontalChars && num >= 0; num--)
			{
				CellColor cellColor2 = Cell.GetCellColor(m_History[num]);
				bool flag = cellColor == cellColor2;
				if (m_History[num] >= CellType.Number1 && m_History[num] <= CellType.Number10)
				{
					num2 += 2;
					if (!flag)
					{
						num2--;
					}
				}
				else
				{
					num2 += 3;
					if (!flag)
					{
						num2--;
					}
				}
				cellColor = cellColor2;
			}
			// Number of newest entries that fit; with an empty history the loop never runs and
			// this returns 0.
			return m_History.Count - num - 1;
		}
	}

	private int MinLines_Horizontal
	{
		get
		{
			// Splits history, newest first, into red and black lists; green entries are left out
			// of both.
			List<CellType> list = new List<CellType>();
			List<CellType> list2 = new List<CellType>();
			for (int num = m_History.Count - 1; num >= 0; num--)
			{
				CellColor cellColor = Cell.GetCellColor(m_History[num]);
				if (cellColor == CellColor.Red)
				{
					list.Add(m_History[num]);
				}
				if (cellColor == CellColor.Black)
				{
					list2.Add(m_History[num]);
				}
			}
			string text = string.Empty;
			int num2 = m_History.Count - 1;
			for (int i = 0; i < list.Count; i++)
			{
				// Width is 2 only when both the red and black entries at this index are one-digit
				// (or absent), so the two rows stay column-aligned; otherwise 3.
				bool flag = list.Count <= i || (list.Count > i && list[i] >= CellType.Number1 && list[i] <= CellType.Number10);
				bool flag2 = list2.Count <= i || (list2.Count > i && list2[i] >= CellType.Number1 && list2[i] <= CellType.Number10);
				text += Cell.TypeToString(list[i]).PadRight((!flag || !flag2) ? 3 : 2);
				if (text.Length >= MinHorizontalChars)
				{
					num2 = i;
					break;
				}
			}
			string text2 = string.Empty;
			int num3 = m_History.Count - 1;
			for (int j = 0; j < list2.Count; j++)
			{
				bool flag3 = list.Count <= j || (list.Count > j && list[j] >= CellType.Number1 && list[j] <= CellType.Number10);
				bool flag4 = list2.Count <= j || (list2.Count > j && list2[j] >= CellType.Number1 && list2[j] <= CellType.Number10);
				text2 += Cell.TypeToString(list2[j]).PadRight((!flag3 || !flag4) ? 3 : 2);
				if (text2.Length >= MinHorizontalChars)
				{
					num3 = j;
					break;
				}
			}
			// Returns the smaller stop index of the two rows; a row that never reaches the width
			// limit keeps History.Count - 1, so the other row decides.
			return Mathf.Min(num3, num2);
		}
	}

	private int MaxHorizontalChars
	{
		get
		{
			// American tables get 18 extra characters, e.g. 41 becomes 59.
			return ((m_Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) ? m_MaxHorizontalChars : (m_MaxHorizontalChars + 18);
		}
	}

	private int MinHorizontalChars
	{
		get
		{
			// Leaves 8 characters spare, e.g. 41 - 8 = 33 on European tables.
			return MaxHorizontalChars - 8;
		}
	}

	/// <summary>
	/// Loads history and counters from the table's saved statistics, then starts the intro word
	/// view and its timer; m_Roulette must already be set by Awake.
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
		// Total is rebuilt from the low/high/zero/double-zero counts, so any spin counted in none
		// of these is excluded from the percentage denominator.
		m_Total = m_HighQty + m_LowQty + m_ZerosQty + m_DZerosQty;
		SwitchToType(ViewType.Roulettist, false);
		// American layouts shift the dots left and widen them; Init runs this each time it is
		// called, so calling it twice moves the dots twice.
		if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
		{
			foreach (GameObject dot in m_Dots.m_Dots)
			{
				dot.transform.position = new Vector3(dot.transform.position.x + -1.375f, dot.transform.position.y, dot.transform.position.z);
			}
			float num = 1.4f;
			m_Dots.transform.position -= new Vector3(num, 0f, 0f);
			m_Dots.transform.localScale = new Vector3(1.5f * m_Dots.transform.lossyScale.x, m_Dots.transform.lossyScale.y, m_Dots.transform.lossyScale.z);
		}
		// These are shared materials, so the render queue change applies to every renderer that
		// uses them.
		m_Roulettist.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		m_Roulettist2.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		m_Lines.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		m_LinesHorizontalEuro.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		m_LinesHorizontalAmerican.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		// Sets the start of the intro animation, which begins one second later in
		// UpdateForVerticalState.
		m_StartTime = Time.time;
		m_Update = true;
		AutoSwitch(true);
	}

	/// <summary>
	/// Adds one spin and updates counters by hand; must match the categories used by Init, e.g. 0
	/// and 00 count toward neither low/high nor even/odd.
	/// </summary>
	public void AddNumber(CellType _Cell)
	{
		// The first new number ends the intro word view.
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
			int num = Cell.TypeToInt(_Cell);
			// 1..18 counts as low and 19..36 as high.
			if (num <= 18)
			{
				m_LowQty++;
			}
			else if (num > 18)
			{
				m_HighQty++;
			}
			if (num % 2 == 0)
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
	/// Repeats bets on the distinct black numbers currently shown in the totals view; the list
	/// stays empty when the layout is neither vertical nor horizontal.
	/// </summary>
	public void RepeatBlack(UIEvent _Event)
	{
		List<CellType> _RedCells = null;
		List<CellType> _BlkCells = null;
		RetriveRedAndBlackForTotalMode(ref _RedCells, ref _BlkCells);
		if (_BlkCells.Count > 0)
		{
			// Removes duplicates and keeps the order, newest first.
			List<CellType> list = new List<CellType>();
			foreach (CellType item in _BlkCells)
			{
				if (!list.Contains(item))
				{
					list.Add(item);
				}
			}
			if (m_Roulette.CurrControlRound != null)
			{
				m_Roulette.CurrControlRound.RepeatCells(list);
			}
		}
	}

	/// <summary>
	/// Same as RepeatBlack but for the red numbers.
	/// </summary>
	public void RepeatRed(UIEvent _Event)
	{
		List<CellType> _RedCells = null;
		List<CellType> _BlkCells = null;
		RetriveRedAndBlackForTotalMode(ref _RedCells, ref _BlkCells);
		if (_RedCells.Count > 0)
		{
			List<CellType> list = new List<CellType>();
			foreach (CellType item in _RedCells)
			{
				if (!list.Contains(item))
				{
					list.Add(item);
				}
			}
			if (m_Roulette.CurrControlRound != null)
			{
				m_Roulette.CurrControlRound.RepeatCells(list);
			}
		}
	}

	public void ChangeType()
	{
		ChangeType(-1, true);
	}

	/// <summary>
	/// Index -1 steps to the next view; any index is taken modulo 3, so only Normal, Percentage and
	/// Total are reachable here.
	/// </summary>
	public void ChangeType(int _Index, bool _Manual)
	{
		bool isHorizontal = IsHorizontal;
		// The auto-switch timer restarts only when the requested index differs from the current
		// view; -1 always differs.
		bool flag = _Index != (int)m_Type;
		bool flag2 = _Index == -1;
		if (flag2)
		{
			SwitchToType((ViewType)((int)(m_Type + 1) % 3), isHorizontal);
		}
		else
		{
			SwitchToType((ViewType)(_Index % 3), isHorizontal);
		}
		if (flag)
		{
			AutoSwitch(_Manual);
		}
		m_Update = true;
	}

	/// <summary>
	/// Rebuilds the text only when something marked it dirty or when a caller forces it; layout is
	/// chosen from the table animation state.
	/// </summary>
	public void UpdateView(bool _ManualUpdate = false)
	{
		if (m_Update || _ManualUpdate)
		{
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
	/// Text is rebuilt before SwitchToType, so the button states follow the view that was just
	/// drawn.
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
		SwitchToType(m_Type, true);
		m_Page.SetActive(false);
		m_Lines.gameObject.SetActive(false);
		LinesHorizontal.gameObject.SetActive(true);
		m_Dots.SetVisibility(true);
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

	public GameObject[] GetHistoryButtons()
	{
		return new GameObject[5] { m_Page.gameObject, m_RepeatBlack.gameObject, m_RepeatRed.gameObject, m_RepeatBlack_Horizontal.gameObject, m_RepeatRed_Horizontal.gameObject };
	}

	/// <summary>
	/// Runs only once per intro; it also forces the Normal view and restarts auto-switching without
	/// the manual delay.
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

	public void ShowBetsStatistics()
	{
		DisableRoulettist();
		m_Type = ViewType.Normal;
		SwitchToType(ViewType.Normal, false);
		AutoSwitch(false);
	}

	/// <summary>
	/// Builds the vertical intro word, one red letter per line, with leading blank lines to centre
	/// it in 14 rows, e.g. 10 letters give (14 - 10) / 2 = 2 blank lines.
	/// </summary>
	private void Awake()
	{
		m_Roulette = UnityEngine.Object.FindObjectOfType<Roulette>();
		string text = ((!AppConfig.IS_TANGO) ? "ROULETTIST" : "ROULETTE");
		string array = text;
		foreach (char value in array)
		{
			GUIHistory gUIHistory = this;
			gUIHistory.m_RoulettistText = gUIHistory.m_RoulettistText + "<color=\"red\">" + value + "</color>\n";
		}
		for (int j = 0; j < (14 - text.Length) / 2; j++)
		{
			m_RoulettistText = "\n" + m_RoulettistText;
		}
		m_Roulettist.text = m_RoulettistText;
		m_Roulettist2.text = m_RoulettistText;
	}

	private void Update()
	{
		if (m_Update)
		{
			UpdateView();
		}
	}

	/// <summary>
	/// Collects recent red and black numbers, newest first, looking back at most the max-line count
	/// and stopping once either colour reaches the min-line count.
	/// </summary>
	private void RetriveRedAndBlackForTotalMode(ref List<CellType> _RedCells, ref List<CellType> _BlkCells)
	{
		_RedCells = new List<CellType>();
		_BlkCells = new List<CellType>();
		int num = 0;
		int num2 = 0;
		if (IsVertical)
		{
			num = MinLines_Vertical;
			num2 = MaxLines_Vertical;
		}
		else
		{
			if (!IsHorizontal)
			{
				return;
			}
			num = MinLines_Horizontal;
			num2 = MaxLines_Horizontal;
		}
		if (m_History.Count == 0)
		{
			return;
		}
		for (int num3 = m_History.Count - 1; num3 >= Mathf.Max(0, m_History.Count - num2); num3--)
		{
			CellColor cellColor = Cell.GetCellColor(m_History[num3]);
			if (cellColor == CellColor.Red)
			{
				_RedCells.Add(m_History[num3]);
			}
			if (cellColor == CellColor.Black)
			{
				_BlkCells.Add(m_History[num3]);
			}
			if (num <= _RedCells.Count || num <= _BlkCells.Count)
			{
				break;
			}
		}
	}

	private void UpdateForHorizontalState()
	{
		// Normal view uses three rows (red, green, black); every number adds its text to its own
		// row and the same number of spaces to the other two, so the columns stay aligned.
		LinesHorizontal.text = string.Empty;
		string text = string.Empty;
		string text2 = string.Empty;
		string text3 = string.Empty;
		int num = MaxLines_Horizontal;
		if (m_Type == ViewType.Normal)
		{
			string text4 = string.Empty;
			string replacement = " ";
			string pattern = ".";
			string text5 = " ";
			CellColor cellColor = CellColor.Unknown;
			string empty = string.Empty;
			string empty2 = string.Empty;
			for (int i = Mathf.Max(0, m_History.Count - num); i < m_History.Count; i++)
			{
				CellColor cellColor2 = Cell.GetCellColor(m_History[i]);
				switch (cellColor2)
				{
				case CellColor.Red:
					text4 = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
					empty2 = GetLText(text4).Replace(" ", string.Empty);
					if (cellColor == CellColor.Red)
					{
						// A leading space separates two numbers of the same colour in a row; after
						// a colour change the other rows already hold padding.
						text4 = text5 + text4;
						empty2 = text5 + empty2;
					}
					text += empty2;
					// Turns every character into a space so the padding width equals the shown
					// number's width.
					empty = new Regex(pattern).Replace(text4, replacement);
					text2 += empty;
					text3 += empty;
					cellColor = CellColor.Red;
					break;
				case CellColor.Green:
					text4 = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
					empty2 = GetMText(text4).Replace(" ", string.Empty);
					if (cellColor == CellColor.Green)
					{
						text4 = text5 + text4;
						empty2 = text5 + empty2;
					}
					text2 += empty2;
					empty = new Regex(pattern).Replace(text4, replacement);
					text3 += empty;
					text += empty;
					cellColor = CellColor.Green;
					break;
				case CellColor.Black:
					text4 = Cell.TypeToString(m_History[i]).Replace(" ", string.Empty);
					empty2 = GetRText(text4).Replace(" ", string.Empty);
					if (cellColor == CellColor.Black)
					{
						text4 = text5 + text4;
						empty2 = text5 + empty2;
					}
					text3 += empty2;
					empty = new Regex(pattern).Replace(text4, replacement);
					text += empty;
					text2 += empty;
					cellColor = CellColor.Black;
					break;
				}
			}
			LinesHorizontal.text = text + "\n" + text2 + "\n" + text3;
		}
		else if (m_Type == ViewType.Total)
		{
			if (m_History.Count > 0)
			{
				List<CellType> _RedCells = new List<CellType>();
				List<CellType> _BlkCells = new List<CellType>();
				RetriveRedAndBlackForTotalMode(ref _RedCells, ref _BlkCells);
				string empty3 = string.Empty;
				for (int j = 0; j < _RedCells.Count; j++)
				{
					bool flag = _RedCells.Count <= j || (_RedCells.Count > j && _RedCells[j] >= CellType.Number1 && _RedCells[j] <= CellType.Number10);
					bool flag2 = _BlkCells.Count <= j || (_BlkCells.Count > j && _BlkCells[j] >= CellType.Number1 && _BlkCells[j] <= CellType.Number10);
					// Strings are prepended, so the newest number ends at the right edge.
					empty3 = Cell.TypeToString(_RedCells[j]).PadRight(flag && flag2 ? 2 : 3) + empty3;
				}
				string text6 = string.Empty;
				for (int k = 0; k < _BlkCells.Count; k++)
				{
					bool flag3 = _RedCells.Count <= k || (_RedCells.Count > k && _RedCells[k] >= CellType.Number1 && _RedCells[k] <= CellType.Number10);
					bool flag4 = _BlkCells.Count <= k || (_BlkCells.Count > k && _BlkCells[k] >= CellType.Number1 && _BlkCells[k] <= CellType.Number10);
					text6 = Cell.TypeToString(_BlkCells[k]).PadRight(flag3 && flag4 ? 2 : 3) + text6;
				}
				empty3 = empty3.PadLeft(MinHorizontalChars);
				text6 = text6.PadLeft(MinHorizontalChars);
				LinesHorizontal.text = GetLText(empty3) + "\n\n" + GetRText(text6);
			}
		}
		else if (m_Type == ViewType.Percentage)
		{
			// Cell width per statistic; American tables use wider cells to hold the extra DZERO
			// entry.
			int num2 = (((m_Roulette.Session.Table as RouletteTableInfo).Type != RouletteType.American) ? 16 : 25);
			int num3 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_BlacksQty / (float)m_Total * 100f) : 0);
			int num4 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_RedsQty / (float)m_Total * 100f) : 0);
			int num5 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_EvensQty / (float)m_Total * 100f) : 0);
			int num6 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_OddsQty / (float)m_Total * 100f) : 0);
			int num7 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_HighQty / (float)m_Total * 100f) : 0);
			int num8 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_LowQty / (float)m_Total * 100f) : 0);
			int num9 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_ZerosQty / (float)m_Total * 100f) : 0);
			PutString(LinesHorizontal, "BLACK " + num3 + "%", TextAlignment.Left, num2, false);
			PutString(LinesHorizontal, "ODD " + num6 + "%", TextAlignment.Left, num2, false);
			// Writes three cells per line (left to right), so the order of these calls sets the
			// grid layout.
			PutString(LinesHorizontal, "ZERO " + num9 + "%", TextAlignment.Left, num2);
			PutString(LinesHorizontal, "RED " + num4 + "%", TextAlignment.Left, num2, false);
			PutString(LinesHorizontal, "BIG " + num7 + "%", TextAlignment.Left, num2, false);
			if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
			{
				int num10 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_DZerosQty / (float)m_Total * 100f) : 0);
				PutString(LinesHorizontal, "DZERO " + num10 + "%", TextAlignment.Left, num2);
			}
			else
			{
				// An empty cell keeps the grid shape on European tables.
				PutString(LinesHorizontal, string.Empty, TextAlignment.Left, num2);
			}
			PutString(LinesHorizontal, "EVEN " + num5 + "%", TextAlignment.Left, num2, false);
			PutString(LinesHorizontal, "SMALL " + num8 + "%", TextAlignment.Left, num2, false);
		}
	}

	private void UpdateForVerticalState()
	{
		m_Lines.text = string.Empty;
		if (m_Type == ViewType.Roulettist)
		{
			string[] array = m_RoulettistText.Split('\n');
			// Reveals the word one line at a time over 2.5 s, starting 1 s after Init; e.g. 11
			// lines show one every ~0.23 s.
			float num = 2.5f / (float)array.Length;
			float num2 = m_StartTime + 1f;
			float num3 = Time.time - num2;
			if (num3 >= 0f)
			{
				int num4 = Mathf.Min(array.Length, Mathf.FloorToInt(num3 / num));
				StringBuilder stringBuilder = new StringBuilder();
				for (int num5 = num4 - 1; num5 >= 0; num5--)
				{
					// Takes the last lines of the array, so the word grows upward from the bottom.
					stringBuilder.Append(string.Format("{0}\n", array[array.Length - 1 - num5]));
				}
				m_Roulettist.text = stringBuilder.ToString();
				m_Roulettist2.text = m_Roulettist.text;
				if (num4 != array.Length)
				{
					// Keeps the view dirty so each frame redraws until the word is fully shown.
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
			// Pads with blank lines so the newest entry always sits on the bottom row of 18.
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
				List<CellType> _RedCells = new List<CellType>();
				List<CellType> _BlkCells = new List<CellType>();
				RetriveRedAndBlackForTotalMode(ref _RedCells, ref _BlkCells);
				// Pads to 13 rows so the shortest list still lines up at the bottom.
				for (int k = 0; k < Mathf.Max(0, MinLines_Vertical - Mathf.Max(_RedCells.Count, _BlkCells.Count)); k++)
				{
					m_Lines.text += "\n";
				}
				for (int num6 = Mathf.Max(_RedCells.Count, _BlkCells.Count) - 1; num6 >= 0; num6--)
				{
					m_Lines.text = m_Lines.text + ((num6 >= _RedCells.Count) ? "  " : GetLText(Cell.TypeToString(_RedCells[num6]))) + " " + ((num6 >= _BlkCells.Count) ? "  " : GetRText(Cell.TypeToString(_BlkCells[num6]))) + "\n";
				}
			}
		}
		else if (m_Type == ViewType.Percentage)
		{
			int num7 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_BlacksQty / (float)m_Total * 100f) : 0);
			int num8 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_RedsQty / (float)m_Total * 100f) : 0);
			int num9 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_EvensQty / (float)m_Total * 100f) : 0);
			int num10 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_OddsQty / (float)m_Total * 100f) : 0);
			int num11 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_HighQty / (float)m_Total * 100f) : 0);
			int num12 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_LowQty / (float)m_Total * 100f) : 0);
			int num13 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_ZerosQty / (float)m_Total * 100f) : 0);
			string format = "%";
			PutString(m_Lines, "BLACK", TextAlignment.Left, 5);
			PutString(m_Lines, num7 + format, TextAlignment.Right, 4);
			PutString(m_Lines, "RED", TextAlignment.Left, 5);
			PutString(m_Lines, num8 + format, TextAlignment.Right, 4);
			// Each label takes 5 characters and each value 4, so every statistic uses two lines.
			PutString(m_Lines, "EVEN", TextAlignment.Left, 5);
			PutString(m_Lines, num9 + format, TextAlignment.Right, 4);
			PutString(m_Lines, "ODD", TextAlignment.Left, 5);
			PutString(m_Lines, num10 + format, TextAlignment.Right, 4);
			PutString(m_Lines, "BIG", TextAlignment.Left, 5);
			PutString(m_Lines, num11 + format, TextAlignment.Right, 4);
			PutString(m_Lines, "SMALL", TextAlignment.Left, 5);
			PutString(m_Lines, num12 + format, TextAlignment.Right, 4);
			PutString(m_Lines, "ZERO", TextAlignment.Left, 5);
			PutString(m_Lines, num13 + format, TextAlignment.Right, 4);
			if ((m_Roulette.Session.Table as RouletteTableInfo).Type == RouletteType.American)
			{
				int num14 = ((m_Total != 0) ? Mathf.FloorToInt((float)m_DZerosQty / (float)m_Total * 100f) : 0);
				PutString(m_Lines, "DZERO", TextAlignment.Left, 5);
				PutString(m_Lines, num14 + format, TextAlignment.Right, 4);
			}
			else
			{
				PutString(m_Lines, string.Empty, TextAlignment.Left, 5);
				PutString(m_Lines, string.Empty, TextAlignment.Left, 4);
			}
		}
	}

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
			m_ShowRoulettist = true;
			break;
		}
		// Dot indicator is 1-based while ViewType starts at 0.
		m_Dots.CurrDotIndex = 1 + (int)m_Type;
		m_Page.GetComponent<GUIStatisticButton>().SetType(_Type);
	}

	private string GetLText(string _Text)
	{
		return string.Format("<color=red>{0}</color>", ExpandStringToLength(_Text, 2, TextAlignment.Left));
	}

	private string GetMText(string _Text)
	{
		return string.Format("<color=lime>{0}</color>", ExpandStringToLength(_Text, 1, TextAlignment.Left));
	}

	private string GetRText(string _Text)
	{
		return string.Format("<color=yellow>{0}</color>", ExpandStringToLength(_Text, 2, TextAlignment.Left));
	}

	private string ExpandStringToLength(string _Text, int _Length, TextAlignment _Align)
	{
		string text = _Text;
		if (_Align == TextAlignment.Left)
		{
			for (int num = text.Replace("\t", string.Empty).Length; num < _Length; num++)
			{
				text += " ";
			}
		}
		else
		{
			for (int num2 = text.Replace("\t", string.Empty).Length; num2 < _Length; num2++)
			{
				text = " " + text;
			}
		}
		return text;
	}

	private void PutString(TextMesh _Mesh, int _Number, TextAlignment _Align, int _AreaLength = 5, bool newLine = true)
	{
		PutString(_Mesh, _Number.ToString(), _Align, _AreaLength, newLine);
	}

	private void PutString(TextMesh _Mesh, string _Text, TextAlignment _Align, int _AreaLength = 5, bool newLine = true)
	{
		_Text = ExpandStringToLength(_Text, _AreaLength, _Align);
		// Splits the padded text into 2 red, 1 green and the rest in yellow, so the colours line
		// up with the history columns; text must be at least 3 characters after padding or
		// Substring throws.
		string text = _Text.Substring(0, 2);
		string text2 = _Text.Substring(2, 1);
		string text3 = _Text.Substring(3, _Text.Length - 3);
		TextMesh textMesh = _Mesh;
		textMesh.text = textMesh.text + GetLText(text) + GetMText(text2) + GetRText(text3) + ((!newLine) ? string.Empty : "\n");
	}

	/// <summary>
	/// Waits, then switches view; AutoSwitchType steps to the next view rather than jumping to a
	/// fixed one.
	/// </summary>
	private IEnumerator RestoreStatistic(SwitchState _State)
	{
		yield return new WaitForSeconds(_State.Time);
		ChangeType(_State.AutoSwitchType ? (-1) : ((int)_State.Type), _State.Manual);
	}

	/// <summary>
	/// Only one timer runs at a time. Automatic cycle: Normal 15 s, Percentage 3 s, Total 2 s, then
	/// back to Normal. After a manual change the view is held for 10 s, and a manual Normal view
	/// never switches away on its own.
	/// </summary>
	private void AutoSwitch(bool _ManualSwitch)
	{
		StopAllCoroutines();
		switch (m_Type)
		{
		case ViewType.Percentage:
		{
			float time2 = ((!_ManualSwitch) ? 3f : 10f);
			StartCoroutine("RestoreStatistic", new SwitchState
			{
				Type = ((!_ManualSwitch) ? ViewType.Total : ViewType.Normal),
				Time = time2,
				AutoSwitchType = false,
				Manual = _ManualSwitch
			});
			break;
		}
		case ViewType.Total:
		{
			float time = ((!_ManualSwitch) ? 2f : 10f);
			StartCoroutine("RestoreStatistic", new SwitchState
			{
				Type = ViewType.Normal,
				Time = time,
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
					Time = 15f,
					AutoSwitchType = false,
					Manual = _ManualSwitch
				});
			}
			break;
		}
	}
}
