/*
 * A poker seat with no server traffic, event handlers or UI. Initialize copies place, gift and
 * money from the PokerPlayerInfo and resets the flags, and Unitialize only marks the player as
 * leaving.
 */
using System;

using Network.Packets;

public class PlayerTutorialPoker : PlayerPoker
{
    private PokerPlayerInfo m_Info;

    /// <summary>
    /// This seat has no chat view, so callers reading ChatView get null.
    /// </summary>
    public override GUIChatView ChatView{ get { return null; } }

    public override PlayerType Type{ get { return PlayerType.Tutorial; } }
    public override PlayerInfo Info{ get { return m_Info; } }

    public override double Money{ get; set; }
    public override double LastWin{ get; set; }

    // Player Poker only
    public override int PlaceIndex{ get; set; }
    public override bool Leave{ get; set; }
    public override Gift Gift{ get; set; }
    public bool DisplayWin{ get; set; }
    public override double Stake{ get; set; }
    public override bool IsDealer{ get; set; }
    public override string State{ get; set; }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);
        // Filled by an as-cast and returned through Info.
        m_Info = _Info as PokerPlayerInfo;

        Leave = false;
        PlaceIndex = m_Info.Place;
        Gift = _Info.Gift;
        DisplayWin = false;
        Stake = 0;
        IsDealer = false;
        State = string.Empty;
        Money = m_Info.DAmount;
    }

    /// <summary>
    /// Initialize registers and subscribes nothing here, so setting Leave is the only teardown.
    /// </summary>
    public override void Unitialize()
    {
        Leave = true;
    }
}
