using System;

/// <summary>
/// The args of AcceptedAsBuddyEventHandler, about another player accepted the account as a friend.
/// Only that delegate names the type: no code raises or reads it yet, so it has no members,
/// and the server stand-in sends no such event.
/// </summary>
public class AcceptedAsBuddyEventArgs : EventArgs
{
}
