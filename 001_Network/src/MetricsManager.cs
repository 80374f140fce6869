/*
 * Sends usage events as HTTP GET requests to the configured metrics URL, with a per-session UUID
 * and a rising sequence number. The static constructor creates the singleton object. Awake sets
 * the static instance, subscribes to purchase and disconnect events, and starts a ping every 60
 * seconds. Other threads can queue events with SendOnMainThread, and Update sends them. Purchase
 * reports are filtered by a date saved in PlayerPrefs, so a purchase is reported once even across
 * sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Prime31;
using UnityEngine;
using System.Xml;

public class MetricsManager : MonoBehaviour
{
    private const int PING_DELAY = 60;
    private const string LASTSENDED_TRANSACTION_DATE_KEY = "LASTSENDED_TRANSACTION_DATE";
    
    public static MetricsManager instance;
    /// <summary>
    /// Goes up with every Send of this instance, so the server can order events and spot gaps
    /// within a session.
    /// </summary>
    private int m_SequenceNum = 0;
    /// <summary>
    /// A new value per instance, shared by all events it sends.
    /// </summary>
    private Guid m_SessionUUID = Guid.NewGuid();
    private Queue<Action> m_ExecuteOnMainThread = new Queue<Action>();

    static MetricsManager()
    {
        PluginUtility.CreateSinglton<MetricsManager>();
    }

    public void Send(MetricsEventType _event, Dictionary<string, string> _params = null)
    {
        // An empty or missing METRICS_URL turns metrics off, and the call does nothing.
        if (String.IsNullOrEmpty(AppConfig.METRICS_URL))
            return;

        StringBuilder reqParams = new StringBuilder ();
        reqParams.Append (AppConfig.METRICS_URL);

        reqParams.AppendFormat ("?type=" + _event.ToString());
        reqParams.AppendFormat ("&event_seq=" + m_SequenceNum++);
        reqParams.AppendFormat ("&time=" + Utility.GetUnixTicksTimeStamp ());
        // A random integer from 0 to 1000 is added to each request.
        reqParams.AppendFormat ("&rand=" + (Mathf.FloorToInt (UnityEngine.Random.value * 1000)));
        if (_params != null)
        {
            reqParams.AppendFormat ("&args=" + WWW.EscapeURL(_params.toJson ()));
        }
        reqParams.AppendFormat ("&session_uuid=" + m_SessionUUID.ToString());

        reqParams.AppendFormat ("&" + Utility.GetRequestParams (false));

        Print.Log ("MetricsManager will send " + reqParams.ToString ());

		HttpManager.GET ("metrics", 
			reqParams.ToString (),
			null,
		    true,
		    true);

    }

    /// <summary>
    /// Calls made off the main thread are queued here; Update sends them later on the main thread.
    /// </summary>
    public void SendOnMainThread(MetricsEventType _event, Dictionary<string, string> _params = null)
    {
        if (String.IsNullOrEmpty(AppConfig.METRICS_URL))
            return;

        // The queue is locked because other threads enqueue while Update drains it.
        lock (m_ExecuteOnMainThread)
        {
            m_ExecuteOnMainThread.Enqueue(() => Send(_event, _params));
        }
    }

	protected void Awake()
	{
        instance = this;
        EventSink.BoughtGold += EventSink_BoughtGold;
        EventSink.BoughtLotteryTickets += EventSink_BoughtLotteryTickets;
        EventSink.BoughtChips += EventSink_ChipsBought;
        EventSink.DisconnectedFromServer += EventSink_DisconnectedFromServer;

        StartCoroutine(PingSender());
	}

    void Update()
    {
        lock (m_ExecuteOnMainThread)
        {
			// Drains the whole queue each frame while holding the lock.
			while (m_ExecuteOnMainThread.Count > 0)
				m_ExecuteOnMainThread.Dequeue()();
        }
    }
	
	protected void OnDestroy()
	{
        instance = null;
        EventSink.BoughtGold -= EventSink_BoughtGold;
        EventSink.BoughtLotteryTickets -= EventSink_BoughtLotteryTickets;
        EventSink.BoughtChips -= EventSink_ChipsBought;
        EventSink.DisconnectedFromServer -= EventSink_DisconnectedFromServer;
        StopAllCoroutines();
	}
	
	/// <summary>
	/// The first ping goes out as soon as Awake starts the coroutine, then one every PING_DELAY
	/// seconds until OnDestroy stops coroutines.
	/// </summary>
	private IEnumerator PingSender()
	{
		while (true)
		{
            Send(MetricsEventType.PING);
			yield return new WaitForSeconds(PING_DELAY);
		}
	}

    private void SendEvenStoreTransaction(string _currency, double _amount)
    {
		// Along with the purchase, it reports the chips, lottery ticket and gold balances read
		// from the account at the time of sending.
		Send(MetricsEventType.EVENT_STORE_TRANSACTION, new Dictionary<string, string>
			{
				{ "type", _currency },
				{ "amount", _amount.ToString() },
				{ "chips_balance", Account.instance.Info.Amount.ToString() },
				{ "lottery_balance", Account.instance.Info.LotteryTicketsNum.ToString() },
				{ "gold_balance", Account.instance.Info.Gold.ToString() }
			});
    }

    /// <summary>
    /// True when the date is later than the last reported purchase date. With no saved date, or one
    /// that cannot be parsed (the error is logged), it also returns true. A purchase dated the same
    /// as the saved date is not sent.
    /// </summary>
    private bool IsAfterLastSend(DateTime _Date)
    {
        if (!PlayerPrefsController.HasKey(LASTSENDED_TRANSACTION_DATE_KEY))
            return true;
        
        try
        {
            string dateStringStored = PlayerPrefsController.GetString(LASTSENDED_TRANSACTION_DATE_KEY, string.Empty);
            
            var storedDate = XmlConvert.ToDateTime(dateStringStored, XmlDateTimeSerializationMode.RoundtripKind);
            
            return _Date > storedDate;
        }
        catch (Exception ex)
        {
            Print.LogException(ex);
            return true;
        }
    }

    private void SaveLastSend(DateTime _Date)
    {
        // Saved in the XML round-trip format, which IsAfterLastSend parses back with the same
        // mode, keeping the date's kind.
        string dateString = XmlConvert.ToString(_Date, XmlDateTimeSerializationMode.RoundtripKind);
        
        Print.Log("MetricsManager last date " + dateString);
        
        PlayerPrefsController.SetString(LASTSENDED_TRANSACTION_DATE_KEY, dateString);
    }

    void EventSink_BoughtGold(BoughtGoldEventArgs _Args)
    {
        // Every purchase handler sends only purchases newer than the saved date and then saves
        // that purchase's date.
        if (IsAfterLastSend(_Args.Date))
        {
            SendEvenStoreTransaction("gold", _Args.Amount);
            SaveLastSend(_Args.Date);
        }
    }

    void EventSink_BoughtLotteryTickets(BoughtLotteryTicketsEventArgs _Args)
    {
        if (IsAfterLastSend(_Args.Date))
        {
            SendEvenStoreTransaction("lottery", _Args.Amount);
            SaveLastSend(_Args.Date);
        }
    }

    void EventSink_ChipsBought(BoughtChipsEventArgs _Args)
    {
        if (IsAfterLastSend(_Args.Date))
        {
            SendEvenStoreTransaction("chips", _Args.Amount);
            SaveLastSend(_Args.Date);
        }
    }

    void EventSink_DisconnectedFromServer()
    {
        Send(MetricsEventType.NETWORK_ERROR);
    }

}
