/*
 * Event data for a spin at a table. It carries the result cell, ball type and direction, spin time
 * limits, players, bets and a fire time taken from a timeout. Invoke passes it to
 * EventSink.InvokeGameActionSpin.
 */
using System;
using UnityEngine;

public class GameActionSpinEventArgs : GameEventArgs
{
    public GameActionSpinEventArgs(ulong _TableID, ulong _ID, float _Timeout, CellType _Result, int _Magic, BallType _Ball, int _BallDirection,
float _Min, float _Max, PlayerInfo[] _Players, PlayerBetInfo[] _Bets) : base(_TableID)
    {
        // The timeout becomes a fixed local clock time at construction, so Remaining counts down
        // even if the object is read later.
        FireTime = DateTime.Now.AddSeconds(_Timeout);
        Result = _Result;
        Magic = _Magic;
        Bets = _Bets;
        Players = _Players;
        ID = _ID;
        Ball = _Ball;
        BallDirection = _BallDirection;
        MinSpinTime = _Min;
        MaxSpinTime = _Max;
    }


    /// <summary>
    /// Seconds until FireTime, never below 0. Example: a 5 s timeout read 2 s after construction
    /// gives 3, and any read after 5 s gives 0; a negative timeout gives 0 at once.
    /// </summary>
    public float Remaining
    {
        get
        {
            return Mathf.Max(0, (float)(FireTime - DateTime.Now).TotalSeconds);
        }
    }

    public CellType Result
    {
        get; private set;
    }

    public PlayerBetInfo[] Bets
    {
        get; private set;
    }

    public PlayerInfo[] Players
    {
        get; private set;
    }
    public int Magic
    {
        get; private set;
    }

    public ulong ID
    {
        get; private set;
    }
    public BallType Ball
    {
        get; private set;
    }


    public int BallDirection
    {
        get; private set;
    }

    public float MinSpinTime
    {
        get; private set;
    }

    public float MaxSpinTime
    {
        get; private set;
    }
    private DateTime FireTime
    {
        get; set;
    }

    public override void Invoke()
    {
        EventSink.InvokeGameActionSpin(this);
    }
}
