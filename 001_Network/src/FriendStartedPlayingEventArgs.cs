using System;

/// <summary>
/// The args of FriendStartedPlayingEventHandler, about a friend starting to play.
/// Only that delegate names the type: no code raises or reads it yet, so it has no members,
/// and the server stand-in sends no such event.
/// </summary>
public class FriendStartedPlayingEventArgs : EventArgs
{
}
