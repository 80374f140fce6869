/*
 * Sends analytics events to up to three trackers: MobileAppTracker, AppsFlyerBridge, and the
 * social manager if it implements ISocialMobileTracker. Each tracker is skipped when its
 * RemoteConfig disable flag is set. LevelEarned also applies a per-tracker level cap.
 * MeasureSession reaches only MobileAppTracker.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppMeasuring
{		
	public static void LevelEarned(ulong _ID, int _Level)
	{
		// Example: level 5 gives "level_achieved_5", and the same name goes to every enabled
		// tracker.
		string __LogMessage = "level_achieved_" + _Level;
		// The cap is inclusive: with MATLevelTracking 10, levels up to 10 are sent and level 11 is
		// skipped.
		if(!RemoteConfig.MATDisabled && _Level <= RemoteConfig.MATLevelTracking)
		{

			MobileAppTracker.action(_ID, __LogMessage);
		}
		if(!RemoteConfig.AppsFlyerDisabled && _Level <= RemoteConfig.AppsFlyerLevelTracking)
		{
			AppsFlyerBridge.TrackEvent(_ID, __LogMessage);
		}
		if(!RemoteConfig.FBAddsTrackingDisabled && _Level <= RemoteConfig.FBAddsLevelTracking)
		{
			// The "as" cast gives null when the instance is null or does not implement the
			// interface, so the social tracker is skipped without error.
			ISocialMobileTracker __Tracker = SocialManager.Instance as ISocialMobileTracker;
			if(__Tracker != null)
			{
			    __Tracker.LogEvent(__LogMessage, new Dictionary<string, object>());
			}
		}
    }
	
	public static void LogEvent(ulong _ID, string _EventName)
	{
		if(!RemoteConfig.MATDisabled)
		{
			MobileAppTracker.action(_ID, _EventName);
		}
		if(!RemoteConfig.AppsFlyerDisabled)
		{
			AppsFlyerBridge.TrackEvent(_ID, _EventName);
		}
		if(!RemoteConfig.FBAddsTrackingDisabled)
		{
			ISocialMobileTracker __Tracker = SocialManager.Instance as ISocialMobileTracker;
			if(__Tracker != null)
			{
			    __Tracker.LogEvent(_EventName, new Dictionary<string, object>());
			}
		}
	}
	
	public static void MeasureSession()
	{
		if(!RemoteConfig.MATDisabled)
		{
			MobileAppTracker.didBecomeActive();				
		}
	}

	public static void Purchase(ulong _UserID, Purchase _Purchase, double _RealAmount, string _Currency)
	{
		if(!RemoteConfig.MATDisabled)
		{
			// The two SDK trackers take the ID from Account.instance rather than _UserID; only the
			// social tracker receives the currency.
			MobileAppTracker.purchase(Account.instance.ID, _Purchase, _RealAmount);				
		}
		if(!RemoteConfig.AppsFlyerDisabled)
		{
			AppsFlyerBridge.Purchase(Account.instance.ID, _Purchase.productId, _RealAmount);
		}
		if(!RemoteConfig.FBAddsTrackingDisabled)
		{
			ISocialMobileTracker __Tracker = SocialManager.Instance as ISocialMobileTracker;
			if(__Tracker != null)
			{
				__Tracker.LogPurchase(_RealAmount, _Currency);
			}			
		}
	}
}
