/*
 * Adapts SponsorPayPlugin brand-engage video events to VideoProvider. The constructor subscribes
 * three plugin events and Uninitialize unsubscribes them. Availability is a cached flag changed
 * only by the response and error callbacks, so VideoAvailable stays false until a RequestVideo has
 * been answered. Each result reports completion to the base class and, for aborted or error
 * results, also sends a failure status.
 */
using System;
using System.Collections.Generic;
using SponsorPay;

public class FyberVideoProvider : VideoProvider
{	
	private SponsorPayPlugin m_FyberPlugin;

	private bool m_OffersAvailable = false;
							
	public FyberVideoProvider(SponsorPayPlugin _FyberPlugin) : base()
	{
		m_FyberPlugin = _FyberPlugin;
		// With a null plugin, no handlers are attached.
		if(m_FyberPlugin == null)
		{
			Print.Log("Fyber plugin is null");
			return;
		}
		m_FyberPlugin.OnBrandEngageRequestResponseReceived += OnSPBrandEngageResponseReceived;
		m_FyberPlugin.OnBrandEngageRequestErrorReceived += OnSPBrandEngageErrorReceived;
		m_FyberPlugin.OnBrandEngageResultReceived += OnMBEResultReceived;
	}

	public static bool IsSupport
	{
		get
		{		
			return !String.IsNullOrEmpty(AppConfig.FYBER_APP_ID) && !String.IsNullOrEmpty(AppConfig.FYBER_SECURITY_TOKEN);
		}
	}
	
	public override bool VideoAvailable
	{
		get
		{
			Print.Log(String.Format("Fyber offers avialable: {0}", m_OffersAvailable));
			return m_OffersAvailable;
		}
	}
	
	public override string ProviderId
	{
		get
		{
			return "fyber";
		}
	}
	
	public override void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail)
	{
		RequestVideo(_OnSuccess, _OnFail);		
		Print.Log("Request Fyber video");
		// currency_id is optional and an empty string is sent when it is absent. _Params itself
		// must be non-null.
		string __CurrencyId = String.Empty;
		if(_Params.ContainsKey("currency_id"))
		{
			__CurrencyId = _Params["currency_id"];
		}
		m_FyberPlugin.RequestBrandEngageOffers(__CurrencyId, false);
	}
	
	public override void ShowVideo(Action _OnCompleteVideoOffer)
	{
		base.ShowVideo(_OnCompleteVideoOffer);
		// Uses the cached flag from the last response and does not query the plugin.
		if (m_OffersAvailable)
		{
			Print.Log("Fyber show video");
			SendStatus(Status.VIDEO_PLAY_START);
			m_FyberPlugin.StartBrandEngage();
		}
		else
		{
			Print.Log("No fyber offers are currently available");
		}
	}
	
	public override void Uninitialize()
	{
		base.Uninitialize();
		m_FyberPlugin.OnBrandEngageRequestResponseReceived -= OnSPBrandEngageResponseReceived;
		m_FyberPlugin.OnBrandEngageRequestErrorReceived -= OnSPBrandEngageErrorReceived;
		m_FyberPlugin.OnBrandEngageResultReceived -= OnMBEResultReceived;
	}
	
	public void OnSPBrandEngageResponseReceived(bool _OffersAvailable)
	{
		m_OffersAvailable = _OffersAvailable;
		Print.Log(String.Format("Fyber offers available: {0}", m_OffersAvailable));
		if (!m_OffersAvailable)
		{
			OnFailRequest_EventHandler();
		}
		else
		{
			OnSuccessRequest_EventHandler();
		}
	}
	
	/// <summary>
	/// An error counts as "no offers", so a later ShowVideo shows nothing until a new request
	/// succeeds.
	/// </summary>
	public void OnSPBrandEngageErrorReceived(string _Message)
	{
		Print.Log(String.Format("Fyber error received: {0}", _Message));
		m_OffersAvailable = false;
		OnFailRequest_EventHandler();		
	}
	
	public void OnMBEResultReceived(string _Message)
	{
		Print.Log(String.Format("Fyber on complete videooffer. Result {0}", _Message));
		// Completion is reported for every result. Example: "CLOSE_ABORTED" first runs the
		// completion handler and then sends VIDEO_PLAY_FAILS.
		OnCompleteVideoOffer_EventHandler();
		if(_Message == "CLOSE_ABORTED" || _Message == "ERROR")
		{
			SendStatus(Status.VIDEO_PLAY_FAILS);
		}
	}
}
