/*
 * Event data with two read-only flags, Spectate and Winner, fixed at construction for handlers of
 * a completed spin.
 */
using System;

public class CompleteSpinEventArgs : EventArgs
{
    public CompleteSpinEventArgs(bool _Spectate, bool _Winner)
    {
        Spectate = _Spectate;
        Winner = _Winner;
    }

    public bool Spectate
    {
        get; private set;
    }
    public bool Winner
    {
        get; private set;
    }
}
