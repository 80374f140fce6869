/*
 * Represents the host's seat at a roulette table, reading nick and money from the shared
 * PlayerInfo and drawing accepted bets as chips through the table's ChipAnimator. Initialize sets
 * m_Info and m_Roulette, which every other member reads, so it must run first. Within a round
 * BeginPlay clears confirmation, CreateBets debits Money and grows TotalBet per accepted bet, and
 * EndPlay confirms bets and forgets repeated chips. Once Unitialize has set Leave, CreateBets
 * ignores further bets.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Players/PlayerHost")]
public class PlayerHost : PlayerRoulette
{
	private bool m_Enable = false;
	private PlayerInfo m_Info;
	private Roulette m_Roulette;
	private GUIChatView m_ChatView;
	
	/// <summary>
	/// Per-cell amount already shown by RememberRepeatedChips; CreateBets skips drawing chips while
	/// a cell's entry is positive and subtracts each bet from it.
	/// </summary>
	private Dictionary<Cell, double> m_RepeatBetMap = new Dictionary<Cell, double>();
    
    public override PlayerType Type
    {
        get { return PlayerType.Host; }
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

    public override void Initialize( Table _Table, PlayerInfo _Info, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);
        
        m_Info = _Info;
        // Casts throw InvalidCastException unless the table is a Roulette and the info a
        // RoulettePlayerInfo.
        m_Roulette = (Roulette)_Table;
        Leave = false;
        PlaceIndex = -1;
        BetsConfirmed = ((RoulettePlayerInfo)_Info).Confirmed;
        Gift = _Info.Gift;
        DisplayWin = false;

        // Registration comes before GetTray, which finds the tray through this same GUIPlayersAnim
        // by player.
        m_Roulette.GUIPlayersAnim.RegisterPlayer(this);
        GetTray().Refresh(this);
        
        m_ChatView = GUIPlayerChatView.Instantiate(m_Roulette.UIRootForPlayerChat, m_Roulette, this);
    }
    
    public override void Unitialize()
    {
		GetTray().FadeOut();

		// Set before the player is unregistered, so CreateBets returns early for bets arriving
		// afterwards.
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
        	
        // In Unity a destroyed component compares equal to null, so this keeps bets off a host
        // whose object is gone.
        if (this == null)
        	return;
        	
        if (Leave)
        	return;
        	
        // The view switches to showing the total bet before any bet is checked, even if every bet
        // is then rejected.
        m_Roulette.GUIPlayersAnim.SetDisplayMoneyMode(Info.ID, GUIPlayerView.CurrentDisplayMoneyMode.TotalBet);
        foreach (BetInfo info in _Bets)
        {
        	// A bet above current Money is only logged; it is neither drawn nor debited.
        	if (Money < info.Amount)
        	{
                if (Print.Enabled)
                {
					Print.LogError(string.Format("Invalid host player bet! Amount: {0}, Cell: {1}, playerID: {2}", info.Amount, info.Cell.Hash, Info.ID));
				}
        	}
        	else
        	{
                // Negative amounts are placed without animation, with their absolute value passed
                // as the last argument.
                if (!m_RepeatBetMap.ContainsKey(info.Cell) || m_RepeatBetMap[info.Cell] <= 0)
	        	{
	        		if (_InstantBets)
	        		{
						m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, info.Cell, info.Amount,
							                                                false, info.Amount < 0.0 ? -info.Amount : 0.0);
	        		}
	        		else
	        		{
			        	if (info.Amount >= 0)
			        	{
							m_Roulette.ChipAnimator.PlayBetAnimation(this, info.Amount, 
											info.Cell, m_Roulette.ChipAnimator.GetOpponentsSpawnChipPlace(this), ChipType.Unknown, 0f, false, 0.4f, true, 0d);
			            }
			            else
			            {
			            	m_Roulette.ChipAnimator.AddChipsWithoutAnimation(this, info.Cell, info.Amount, true, -info.Amount);
			            }
	        		}
		        }

		        // Example: 10 remembered on a cell, then a bet of 10 there draws nothing and
		        // leaves 0, so a later 5 on the same cell is drawn.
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
	/// Always returns 0; lastBetInfo gets one zero-amount BetInfo per cell of the given types, or
	/// stays null when no cell matches.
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
		// Starts as null and is filled by GetChipTray through the ref argument.
		GUIChipTray res = null;
        m_Roulette.GUIPlayersAnim.GetChipTray(this, ref res);
        return res;
    }
}
