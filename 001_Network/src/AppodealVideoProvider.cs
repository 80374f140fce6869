/*
 * Adapts the Appodeal rewarded-video SDK to VideoProvider. SDK listener callbacks do no work
 * themselves: each enqueues a private handler under a lock, and Update drains the queue, so
 * base-class handlers and events run on whatever thread calls Update. Init must run first, because
 * requests, shows and every queued handler return early until m_Inited is set, and Uninitialize
 * clears it again. Each direct SDK call catches exceptions and reports their message through
 * NativeExceptionReceived instead of throwing.
 */
using System;
using System.Collections.Generic;
using AppodealAds.Unity.Common;

public class AppodealVideoProvider : VideoProvider, IRewardedVideoAdListener
{
	/// <summary>
	/// Set by Init even if SDK setup then throws, and cleared by Uninitialize.
	/// </summary>
	private bool m_Inited = false;
	/// <summary>
	/// Set by the finished callback and read by the close callback to choose the outcome. It is
	/// reset on each show and after each close.
	/// </summary>
	private bool m_VideoSuccefullyWatched = false;
	private object m_ActionsQueueLock = new object();
	/// <summary>
	/// Filled by SDK callbacks and emptied by Update, always under m_ActionsQueueLock.
	/// </summary>
	private Queue<Action> m_ActionsQueue = new Queue<Action>();

	/// <summary>
	/// The empty delegates let these events be raised without null checks.
	/// </summary>
	public event Action VideoStarted = delegate {};
	public event Action VideoClosed = delegate {};
	public event Action VideoFinished = delegate {};
	public event Action<String> NativeExceptionReceived = delegate {};

	public static bool IsSupport
	{
		get
		{
			bool __IsSupport = !string.IsNullOrEmpty(AppConfig.APPODEAL_APP_KEY);
			return __IsSupport;
		}
	}

	public override string ProviderId
	{
		get
		{
			return "appodeal";
		}
	}
	
	public override bool VideoAvailable
	{
		get
		{
			bool __OffersAvailable;
			try
			{
				// A native exception here is reported and treated as "no video loaded".
				__OffersAvailable = AppodealAds.Unity.Api.Appodeal.isLoaded(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			}
			catch (Exception __Exception)
			{
				NativeExceptionReceived(__Exception.Message);
				__OffersAvailable = false;
			}
			Print.Log("Appodeal video offers avialable: " + __OffersAvailable);
			return __OffersAvailable;
		}
	}

	public void Init(string _AppKey, string _UserID)
	{
		m_Inited = true;
		try
		{
			AppodealAds.Unity.Api.UserSettings __Settings = new AppodealAds.Unity.Api.UserSettings();
			__Settings.setUserId(_UserID);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("amazon_ads", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("applovin", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("vungle", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("yandex", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("avocarrot", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("flurry", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("pubnative", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("cheetah", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("inner-active", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);		
			AppodealAds.Unity.Api.Appodeal.disableNetwork("revmob", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableNetwork("tapjoy", AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			AppodealAds.Unity.Api.Appodeal.disableLocationPermissionCheck();								
			AppodealAds.Unity.Api.Appodeal.setRewardedVideoCallbacks(this);		
			// With auto-caching off, a video loads only when RequestVideo calls cache.
			AppodealAds.Unity.Api.Appodeal.setAutoCache(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO, false);
			AppodealAds.Unity.Api.Appodeal.initialize(_AppKey, AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
		}
		catch (Exception __Exception)
		{
			NativeExceptionReceived(__Exception.Message);
		}
	}
	
	public override void Update()
	{
		lock(m_ActionsQueueLock)
		{
			// Handlers run while the lock is held. A callback on another thread waits until the
			// drain ends, and one that enqueues on this thread is taken in the same loop because
			// the lock is reentrant.
			while(m_ActionsQueue.Count > 0)
			{
				m_ActionsQueue.Dequeue().Invoke();
			}
		}
	}

	public override void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail)
	{
		if(!m_Inited)
			return;
		// The base overload stores the success and fail callbacks before loading starts. They fire
		// later from the loaded or failed-to-load handlers.
		RequestVideo(_OnSuccess, _OnFail);
		Print.Log("Request Appodeal video");
		try
		{
			AppodealAds.Unity.Api.Appodeal.cache(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);		
		}
		catch (Exception __Exception)
		{
			NativeExceptionReceived(__Exception.Message);
		}
	}
	
	public override void ShowVideo(Action _OnCompleteVideoOffer)
	{
		if(!m_Inited)
			return;
		// Cleared first so that a close with no finished callback counts as a failure.
		m_VideoSuccefullyWatched = false;
		base.ShowVideo(_OnCompleteVideoOffer);
		// When no video is loaded, nothing is shown and no status is sent.
		if (VideoAvailable)
		{
			Print.Log("Show Appodeal video");
			SendStatus(Status.VIDEO_PLAY_START);
			try
			{
				AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			}
			catch (Exception __Exception)
			{
				NativeExceptionReceived(__Exception.Message);
			}
		}
		else
		{
			Print.Log("No Appodeal offers are currently available");
		}
	}

	public override void Uninitialize()
	{
		base.Uninitialize();
		m_Inited = false;
	}

	public void onRewardedVideoLoaded() 
	{
		SendActionToMainThread(RewardedVideoLoaded);
	}

	public void onRewardedVideoFailedToLoad() 
	{
		SendActionToMainThread(RewardedVideoFailedToLoad);
	}
	
	public void onRewardedVideoShown() 
	{
		SendActionToMainThread(RewardedVideoShown);
	}
	
	public void onRewardedVideoFinished(int amount, string name) 
	{
		// A lambda is needed to carry amount and name into the queued call.
		SendActionToMainThread(delegate{
			RewardedVideoFinished(amount, name);
		});
	}

	public void onRewardedVideoClosed() 
	{
		SendActionToMainThread(RewardedVideoClosed);
	}

	private void RewardedVideoLoaded()
	{
		if(!m_Inited)
			return;
		Print.Log("Appodeal offers available: true");
		OnSuccessRequest_EventHandler();
	}

	private void RewardedVideoFailedToLoad()
	{
		if(!m_Inited)
			return;
		Print.Log("Appodeal offers available: false");
		OnFailRequest_EventHandler();
	}

	private void RewardedVideoShown()
	{
		if(!m_Inited)
			return;
		Print.Log("Appodeal offer video shown");
		VideoStarted();
	}

	private void RewardedVideoFinished(int amount, string name)
	{
		if(!m_Inited)
			return;
		Print.Log("Appodeal offer video was watched successfully");
		m_VideoSuccefullyWatched = true;
		OnCompleteVideoOffer_EventHandler();
	}

	private void RewardedVideoClosed()
	{
		if(!m_Inited)
			return;
		// Example: shown → finished → closed raises VideoFinished. Shown → closed sends
		// VIDEO_PLAY_FAILS and raises VideoClosed.
		if(m_VideoSuccefullyWatched)
		{					
			VideoFinished();
		}
		else
		{
			Print.Log("Appodeal offer video was closed before finished");
			SendStatus(Status.VIDEO_PLAY_FAILS);
			VideoClosed();
		}
		m_VideoSuccefullyWatched = false;
	}
	
	private void SendActionToMainThread(Action _Action)
	{
		lock(m_ActionsQueueLock)
		{
			m_ActionsQueue.Enqueue(_Action);
		}
	}
}
