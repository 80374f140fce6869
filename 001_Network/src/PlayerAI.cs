/*
 * Represents a computer-controlled seat at a roulette table: it reads nick and money from the
 * shared PlayerInfo and draws incoming bets as chips through the table's ChipAnimator. Initialize
 * sets m_Info and m_Roulette, which every other member reads, so it must run first. In a round,
 * BeginPlay clears confirmation, CreateBets debits Money and adds to TotalBet per accepted bet,
 * and EndPlay confirms bets and drops the repeat record that RememberRepeatedChips fills and
 * CreateBets consumes.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Players/PlayerAI")]
public class PlayerAI : PlayerRoulette
{
	private bool m_Enable = false;
	private PlayerInfo m_Info;
	private Roulette m_Roulette;
	
	private GUIChatView 					m_ChatView;
	/// <summary>
	/// Amount per cell recorded by RememberRepeatedChips and not yet matched by CreateBets; a
	/// positive entry stops chips for that cell from being drawn again.
	/// </summary>
	private Dictionary<Cell, double> 		m_RepeatBetMap = new Dictionary<Cell, double>();
		
    public override PlayerType Type
    {
        get { return PlayerType.AI; }
    }
    
	public override PlayerInfo Info
	{
		get { return m_Info; }
	}

    #region PlayerRoulette
    public override string Name
    {
        get { return m_Info.Nick; }
    }

    public override double Money
    {
        get { return m_Info.DAmount; }
        set { m_Info.DAmount = value; }
    }
    
    public override Texture Avatar { get; set; }
    public override double TotalBet { get; set;}
    public override double LastWin { get; set; }
    public override bool Leave { get; set; }

    public override int ChipColor { get; set; }
    public override int PlaceIndex { get; set; }
    public override bool BetsConfirmed { get; set; }
    public override Gift Gift { get; set; }
    public bool DisplayWin { get; set; }
    #endregion

    public override GUIChatView ChatView
    {
        get { return m_ChatView; }
    }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);

        m_Info = _Info;
        // The table and info are cast to Roulette and RoulettePlayerInfo, so any other type throws
        // InvalidCastException here.
        m_Roulette = (Roulette)_Table;
        PlaceIndex = -1;
        BetsConfirmed = ((RoulettePlayerInfo)_Info).Confirmed;
		Gift = _Info.Gift;
		DisplayWin = false;
		
		// Registered before GetTray runs, since GetTray looks the tray up through this same
		// GUIPlayersAnim by player.
		m_Roulette.GUIPlayersAnim.RegisterPlayer(this);
        Leave = false;        
		GetTray().Refresh(this);
		
       	m_ChatView = GUIPlayerChatView.Instantiate(m_Roulette.UIRootForMessage, m_Roulette, this);
    }
    
    public override void Unitialize()
    {
		GetTray().FadeOut();
		Leave = true;
      	m_Roulette.GUIPlayersAnim.UnregisterPlayer(this);
        m_Roulette.ChipAnimator.RemoveChipsForPlayer(this);
        m_ChatView.Remove(-1.0f);
    }
    
    public override void BeginPlay()
    {
        BetsConfirmed = false;
        DisplayWin = false;
    }

    public override void EndPlay()
    {
        BetsConfirmed = true;
        m_RepeatBetMap = new Dictionary<Cell, double>();
    }

    public override void Process(float _Time)
    {
    }
    
    /// <summary>
    /// Sums per cell, so repeats of 10 and 5 on one cell leave 15 until CreateBets uses it up or
    /// EndPlay replaces the map.
    /// </summary>
    public override void RememberRepeatedChips(params BetInfo[] _Bets)
    {
        foreach (BetInfo info in _Bets)
        {
            if (!m_RepeatBetMap.ContainsKey(info.Cell))
                m_RepeatBetMap[info.Cell] = 0;
            m_RepeatBetMap[info.Cell] += info.Amount;
        }
    }
    
    public override void OnRepeatChip(params BetInfo[] _Bets)
    {
    }
    
	public override void CreateBets(bool _InstantBets, params BetInfo[] _Bets)
	{
		if (_Bets == null || _Bets.Length == 0)
        	return;
        	
        foreach (BetInfo info in _Bets)
        {
        	// A bet above current Money is only logged; nothing is drawn, debited or added to
        	// TotalBet.
        	if (Money < info.Amount)
        	{
                if (Print.Enabled)
                {
					Print.LogError(string.Format("Invalid AI player bet! Amount: {0}, Cell: {1}, playerID: {2}", info.Amount, info.Cell.Hash, Info.ID));
				}
        	}
        	else
        	{
				// Chips are drawn only when the cell has no positive remembered amount. Negative
				// amounts always go through AddChipsWithoutAnimation with their absolute value as
				// the last argument.
				if (!m_RepeatBetMap.ContainsKey(info.Cell) || m_RepeatBetMap[info.Cell] <= 0)
				{
		    		if (_InstantBets)
		    		{
						m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, info.Cell, info.Amount, false, 
		    																	info.Amount < 0.0 ? -info.Amount : 0.0);
		    		}
		    		else
		    		{
			        	if (info.Amount >= 0)
			        	{
							m_Roulette.ChipAnimator.PlayBetAnimation(this, info.Amount, info.Cell, 
	                                                                m_Roulette.ChipAnimator.GetOpponentsSpawnChipPlace(this), ChipType.Unknown, 0f, false, 0.4f, true, 0d);
	                                                                
	                    }
	                    else
	                    {
	                    	m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, info.Cell, info.Amount, true, -info.Amount);
	                    }
		    		}
				}

        		// Example: with 10 remembered on a cell, a bet of 10 there draws nothing and
        		// leaves 0, so a later bet of 5 on that cell is drawn.
        		if (m_RepeatBetMap.ContainsKey(info.Cell) && m_RepeatBetMap[info.Cell] > 0)
        		{
            		m_RepeatBetMap[info.Cell] -= info.Amount;
        		}
        		
				// A negative amount raises Money and lowers TotalBet.
				Money -= info.Amount;
                TotalBet += info.Amount;
            }
        }
    }
    /// <summary>
    /// Always returns 0; lastBetInfo holds one zero-amount BetInfo per cell of the given types, or
    /// stays null when none match.
    /// </summary>
    public override double TotalLastBet(CellType[] _Cells, out BetInfo[] lastBetInfo)
	{
	    lastBetInfo = null;
		List<BetInfo> foundBets = new List<BetInfo>();

		Cell[] foundCells = m_Roulette.FindAllCellsWithTypes(_Cells);
		foreach (Cell cell in foundCells)
		{
			foundBets.Add(new BetInfo(0.0, cell));		
		}
				
		if (foundBets.Count > 0)
       		lastBetInfo = foundBets.ToArray();       
		
    	return 0.0;
	}
	
    private GUIChipTray GetTray()
    {
		GUIChipTray res = null;
        m_Roulette.GUIPlayersAnim.GetChipTray(this, ref res);
        return res;
    }
}
