using System;
using UnityEngine;

/// <summary>
/// The game's logger. Messages go to the engine's log, where LogManager's logger picks them up.
/// Log and LogWarning are dropped while Enabled is false; errors and exceptions always pass.
/// </summary>
public static class Print
{
	#region Properties
	public static bool Enabled { get; set; }
	#endregion

	static Print()
	{
		Enabled = true;
	}

	public static void Initialize()
	{
		Enabled = true;
	}

	public static void Log(object _Message)
	{
		if (Enabled)
			Debug.Log(_Message);
	}

	public static void LogWarning(object _Message)
	{
		if (Enabled)
			Debug.LogWarning(_Message);
	}

	public static void LogError(object _Message)
	{
		Debug.LogError(_Message);
	}

	public static void LogException(Exception _Exception)
	{
		Debug.LogException(_Exception);
	}
}
