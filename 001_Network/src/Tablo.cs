using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The roulette layout's highlight board: lights the cells a bet under the finger covers, the
/// announce sector being dragged on, and after a spin the chances the result wins (red/black,
/// even/odd, dozen ...). Placeholder art: it keeps which cells are lit.
/// </summary>
public class Tablo : MonoBehaviour
{
	#region Fields
	private List<Cell> m_ActiveCells = new List<Cell>();
	private Anonce m_ActiveAnonce;
	private float m_Intensity;
	private bool m_Blink;
	private float m_AnimationPhase;
	#endregion

	#region Properties
	/// <summary>The lit cells.</summary>
	public List<Cell> ActiveCells { get { return m_ActiveCells; } }
	/// <summary>The lit announce sector, null when none.</summary>
	public Anonce ActiveAnonce { get { return m_ActiveAnonce; } set { m_ActiveAnonce = value; } }
	/// <summary>How bright the lit cells are, 0..1.</summary>
	public float Intensity { get { return m_Intensity; } }
	/// <summary>The phase of the board's show animation, 0..1.</summary>
	public float AnimationPhase { get { return m_AnimationPhase; } }
	#endregion

	#region Methods
	/// <summary>Lights _Cells (and no other).</summary>
	public void SetActiveCells(Cell[] _Cells)
	{
		SetActiveCells(_Cells, false, 1.0f);
	}

	/// <summary>Lights _Cells at full intensity, blinking if asked.</summary>
	public void SetActiveCells(Cell[] _Cells, bool _Blink)
	{
		SetActiveCells(_Cells, _Blink, 1.0f);
	}

	/// <summary>Lights _Cells, blinking if asked, at _Intensity.</summary>
	public void SetActiveCells(Cell[] _Cells, bool _Blink, float _Intensity)
	{
		m_ActiveCells.Clear();
		if (_Cells != null)
			foreach (Cell cell in _Cells)
				if (cell != null && !m_ActiveCells.Contains(cell))
					m_ActiveCells.Add(cell);
		m_Blink = _Blink;
		m_Intensity = Mathf.Clamp01(_Intensity);
	}

	/// <summary>Puts every cell out.</summary>
	public void ResetActiveCells()
	{
		m_ActiveCells.Clear();
		m_Intensity = 0f;
		m_Blink = false;
	}

	/// <summary>Puts the announce sector out.</summary>
	public void ResetAnonceCells()
	{
		m_ActiveAnonce = null;
	}

	/// <summary>
	/// Lights the _Index-th chance that _Result wins: 0 the number itself, then colour, parity,
	/// low/high, dozen and column; an index past the last lights the number alone.
	/// </summary>
	public void SpellChancesAndSingleCellWithType(CellType _Result, int _Index)
	{
		Roulette roulette = FindObjectOfType<Roulette>();
		if (roulette == null)
			return;
		List<Cell> winners = new List<Cell>();
		foreach (Cell cell in roulette.CellObjectsList)
			if (cell != null && Array.IndexOf(cell.Types, _Result) >= 0)
				winners.Add(cell);
		// The single number first, then the wide bets, widest last.
		winners.Sort((a, b) => a.Types.Length.CompareTo(b.Types.Length));
		List<Cell> lit = new List<Cell>();
		if (_Index <= 0 || _Index >= winners.Count)
		{
			if (winners.Count > 0)
				lit.Add(winners[0]);
		}
		else
		{
			lit.Add(winners[0]);
			lit.Add(winners[_Index]);
		}
		SetActiveCells(lit.ToArray(), true, 1.0f);
	}

	/// <summary>
	/// Lights the number _Result and every chance it wins (colour, parity, low/high, dozen,
	/// column ...) at _Intensity, 0..1: the payout's highlight as it fades in and out.
	/// </summary>
	public void SpellChancesAndSingleCellWithType(CellType _Result, float _Intensity)
	{
		Roulette roulette = FindObjectOfType<Roulette>();
		if (roulette == null)
			return;
		List<Cell> winners = new List<Cell>();
		foreach (Cell cell in roulette.CellObjectsList)
			if (cell != null && Array.IndexOf(cell.Types, _Result) >= 0)
				winners.Add(cell);
		SetActiveCells(winners.ToArray(), false, _Intensity);
	}

	/// <summary>Samples the board's show animation at _Phase.</summary>
	public void SampleAnimation(float _Phase)
	{
		m_AnimationPhase = Mathf.Clamp01(_Phase);
	}

	/// <summary>
	/// The table animation's sampler: follows the clip's time in _Arg as a phase of its length
	/// (0 at the start, 1 at the end), e.g. 0.5 s of a 2 s clip gives 0.25.
	/// </summary>
	public void SampleAnimation(TableAnimationManager.AnimationArg _Arg)
	{
		SampleAnimation(_Arg.FinishTime > 0f ? _Arg.CurTime / _Arg.FinishTime : 0f);
	}
	#endregion
}
