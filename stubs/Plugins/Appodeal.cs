// Stand-in for the Appodeal Unity SDK (namespaces AppodealAds.Unity.Api and
// AppodealAds.Unity.Common): the rewarded-video calls the scripts make. There is no ad network
// here: initialize and the settings are accepted, a video is never loaded (cache answers the
// rewarded-video listener with onRewardedVideoFailedToLoad, isLoaded is false) and show does
// nothing.
using System;

namespace AppodealAds.Unity.Common
{
	/// <summary>
	/// What the SDK tells about rewarded videos.
	/// </summary>
	public interface IRewardedVideoAdListener
	{
		void onRewardedVideoLoaded();
		void onRewardedVideoFailedToLoad();
		void onRewardedVideoShown();
		void onRewardedVideoFinished(int _Amount, string _Name);
		void onRewardedVideoClosed();
	}
}

namespace AppodealAds.Unity.Api
{
	using AppodealAds.Unity.Common;

	public class Appodeal
	{
		/// <summary>
		/// The ad type flag of rewarded videos.
		/// </summary>
		public const int REWARDED_VIDEO = 128;

		private static IRewardedVideoAdListener m_RewardedVideoListener;

		public static void initialize(string _AppKey, int _AdTypes)
		{
		}

		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener _Listener)
		{
			m_RewardedVideoListener = _Listener;
		}

		public static void setAutoCache(int _AdTypes, bool _AutoCache)
		{
		}

		public static void disableNetwork(string _Network, int _AdTypes)
		{
		}

		public static void disableLocationPermissionCheck()
		{
		}

		/// <summary>
		/// No network has an ad: the rewarded-video listener hears that the video failed to load.
		/// </summary>
		public static void cache(int _AdTypes)
		{
			if ((_AdTypes & REWARDED_VIDEO) != 0 && m_RewardedVideoListener != null)
				m_RewardedVideoListener.onRewardedVideoFailedToLoad();
		}

		public static bool isLoaded(int _AdTypes)
		{
			return false;
		}

		/// <summary>
		/// Nothing is loaded, so nothing is shown.
		/// </summary>
		public static bool show(int _AdTypes)
		{
			return false;
		}
	}

	public class UserSettings
	{
		/// <summary>
		/// The user ID is kept nowhere: no ad network hears it.
		/// </summary>
		public UserSettings setUserId(string _ID)
		{
			return this;
		}
	}
}
