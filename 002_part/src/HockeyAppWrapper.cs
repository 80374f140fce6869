/*
 * Defines a Unity MonoBehaviour with static init, setUserID and uninit entry points, plus a
 * private isConnected check built on Unity's reported network reachability.
 */
using UnityEngine;

public class HockeyAppWrapper : MonoBehaviour
{
	#region Constants

	private const string HOCKEYAPP_URL			= "https://rink.hockeyapp.net/api/2/apps/{0}/crashes/upload?sdk=HockeySDK&sdk_version={1}";
	private const string HOCKEYAPP_QUIT_FLAG_KEY= "HockeyAppUninitedLastTime";
	private const string LOG_FILE_DIR			= "/logs/";
	private const int MAX_CHARS					= 199800;

	#endregion

	private static bool isConnected
	{
		get{
			// True for either reachability kind Unity reports as connected, and false for
			// NotReachable; it reflects the connection type only, not whether any server answers.
			return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
					Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
		}
	}

	#region Public Methods

	public static void init( string _AppID, string _UserID, string _MetaData )
	{
	}

	public static void setUserID( string _UserID )
	{
	}

	public static void uninit()
	{
	}

	#endregion
}
