using System;
using System.Collections.Generic;

/// <summary>
/// A network of rewarded videos (Appodeal, Fyber): it is asked for a video (RequestVideo), reports
/// whether one is ready, plays it (ShowVideo) and says when it was watched to the end, which earns
/// the reward. The subclasses speak to their SDK and call the On*_EventHandler methods with its
/// answers; this base keeps the caller's callbacks and reports each step to the statistics and
/// metrics (SendStatus).
/// </summary>
public abstract class VideoProvider
{
	#region Nested types

	/// <summary>The steps of a video offer, as the statistics count them.</summary>
	public enum Status
	{
		VIDEO_REQUESTED,
		VIDEO_REQUEST_SUCCESS,
		VIDEO_REQUEST_FAIL,
		VIDEO_PLAY_START,
		VIDEO_PLAY_FINISH,
		VIDEO_PLAY_FAILS,
	}

	#endregion

	#region Fields

	private Action m_OnSuccessRequest;
	private Action m_OnFailRequest;
	private Action m_OnCompleteVideoOffer;

	#endregion

	#region Properties

	/// <summary>The network's name in statistics ("appodeal", "fyber").</summary>
	public abstract string ProviderId { get; }

	/// <summary>Whether a video is loaded and can be shown now.</summary>
	public abstract bool VideoAvailable { get; }

	/// <summary>Whether a request is waiting for the network's answer.</summary>
	public bool IsRequesting
	{
		get { return m_OnSuccessRequest != null || m_OnFailRequest != null; }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Asks the network for a video; _Params carries network settings (e.g. "currency_id").
	/// _OnSuccess runs when one is ready, _OnFail when there is none.
	/// </summary>
	public abstract void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail);

	/// <summary>
	/// Plays the ready video; _OnCompleteVideoOffer runs when the network reports the end of it.
	/// The subclass starts the playback after calling this.
	/// </summary>
	public virtual void ShowVideo(Action _OnCompleteVideoOffer)
	{
		m_OnCompleteVideoOffer = _OnCompleteVideoOffer;
	}

	/// <summary>
	/// Called every frame by the offers' owner (the SDK answers are passed on here).
	/// </summary>
	public virtual void Update()
	{
	}

	/// <summary>
	/// Stops using the network: the waiting callbacks are dropped.
	/// </summary>
	public virtual void Uninitialize()
	{
		m_OnSuccessRequest = null;
		m_OnFailRequest = null;
		m_OnCompleteVideoOffer = null;
	}

	#endregion

	#region Protected methods

	/// <summary>
	/// Keeps the callbacks of a new request and counts it (VIDEO_REQUESTED).
	/// </summary>
	protected void RequestVideo(Action _OnSuccess, Action _OnFail)
	{
		m_OnSuccessRequest = _OnSuccess;
		m_OnFailRequest = _OnFail;
		SendStatus(Status.VIDEO_REQUESTED);
	}

	/// <summary>The network has a video: counted, and the request's success callback runs once.</summary>
	protected void OnSuccessRequest_EventHandler()
	{
		SendStatus(Status.VIDEO_REQUEST_SUCCESS);
		Action onSuccess = m_OnSuccessRequest;
		m_OnSuccessRequest = null;
		m_OnFailRequest = null;
		if (onSuccess != null)
		{
			onSuccess();
		}
	}

	/// <summary>The network has no video: counted, and the request's fail callback runs once.</summary>
	protected void OnFailRequest_EventHandler()
	{
		SendStatus(Status.VIDEO_REQUEST_FAIL);
		Action onFail = m_OnFailRequest;
		m_OnSuccessRequest = null;
		m_OnFailRequest = null;
		if (onFail != null)
		{
			onFail();
		}
	}

	/// <summary>The video played to its end: counted, and ShowVideo's callback runs once.</summary>
	protected void OnCompleteVideoOffer_EventHandler()
	{
		SendStatus(Status.VIDEO_PLAY_FINISH);
		Action onComplete = m_OnCompleteVideoOffer;
		m_OnCompleteVideoOffer = null;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Reports a step of the offer to the statistics and to the metrics service.
	/// </summary>
	protected void SendStatus(Status _Status)
	{
		Print.Log(string.Format("Video offer {0}: {1}", ProviderId, _Status));
		try
		{
			StatisticManager.LogVideoOfferEvent(_Status, ProviderId);
			if (MetricsManager.instance != null)
			{
				MetricsManager.instance.Send(ToMetrics(_Status), new Dictionary<string, string> { { "provider_id", ProviderId } });
			}
		}
		catch (Exception e)
		{
			Print.LogException(e);
		}
	}

	#endregion

	#region Private methods

	private static MetricsEventType ToMetrics(Status _Status)
	{
		switch (_Status)
		{
			case Status.VIDEO_REQUESTED: return MetricsEventType.VIDEO_REQUESTED;
			case Status.VIDEO_REQUEST_SUCCESS: return MetricsEventType.VIDEO_REQUEST_SUCCESS;
			case Status.VIDEO_REQUEST_FAIL: return MetricsEventType.VIDEO_REQUEST_FAIL;
			case Status.VIDEO_PLAY_START: return MetricsEventType.VIDEO_PLAY_START;
			case Status.VIDEO_PLAY_FINISH: return MetricsEventType.VIDEO_PLAY_FINISH;
			default: return MetricsEventType.VIDEO_PLAY_FAILS;
		}
	}

	#endregion
}
