// Stand-in for the MobileAppTracker (MAT / TUNE) Unity plugin: the install and event tracking
// calls the scripts make. Nothing is tracked here: every call is accepted and recorded nowhere.
public static class MobileAppTracker
{
	public static void login(ulong _UserID)
	{
	}

	public static void action(ulong _UserID, string _EventName)
	{
	}

	public static void didBecomeActive()
	{
	}

	/// <summary>
	/// _Purchase is the game's Purchase (this assembly cannot name it).
	/// </summary>
	public static void purchase(ulong _UserID, object _Purchase, double _Amount)
	{
	}
}
