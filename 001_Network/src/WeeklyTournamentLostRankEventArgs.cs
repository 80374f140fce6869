using System;

/// <summary>
/// The args of WeeklyTournamentLostRankEventHandler, about the account losing its rank in the weekly tournament.
/// Only that delegate names the type: no code raises or reads it yet, so it has no members,
/// and the server stand-in sends no such event.
/// </summary>
public class WeeklyTournamentLostRankEventArgs : EventArgs
{
}
