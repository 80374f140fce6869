using System;

/// <summary>
/// The args of BroadcastEventHandler, about a message to every player.
/// Only that delegate names the type: no code raises or reads it yet, so it has no members,
/// and the server stand-in sends no such event.
/// </summary>
public class BroadcastEventArgs : EventArgs
{
}
