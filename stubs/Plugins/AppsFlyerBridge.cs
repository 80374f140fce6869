// Stand-in for the AppsFlyer bridge (the AppsFlyer Unity plugin's tracking calls) that the scripts
// use. Nothing is tracked here: every call is accepted and recorded nowhere.
public static class AppsFlyerBridge
{
	public static void TrackEvent(ulong _UserID, string _EventName)
	{
	}

	public static void Purchase(ulong _UserID, string _ProductID, double _Amount)
	{
	}
}
