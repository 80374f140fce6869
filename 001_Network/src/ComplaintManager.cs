/*
 * Records complaints per player ID as flag sets and posts each one to a support endpoint. Complain
 * merges the new flags into the stored set. SendComplaint then picks one endpoint for the flags.
 * SendCoroutine waits for the game connection, builds the form and posts it, with a processing
 * overlay shown until the response callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComplaintManager : MonoBehaviour
{
    [Flags]
    public enum ComplaintType
    {
        /// <summary>
        /// Each value is a distinct bit, so combinations fit in one value; for example, Avatar |
        /// Behave is 5.
        /// </summary>
        None    = 0,
        Avatar  = 1,
        Status  = (1 << 1),
        Behave  = (1 << 2),
        Trading = (1 << 3)
    }

    /// <summary>
    /// Accumulated complaint flags per player ID; cleared by Uninitialize.
    /// </summary>
    private Dictionary<ulong, ComplaintType> m_Complaints = new Dictionary<ulong, ComplaintType>();

    public static ComplaintManager instance;

    static ComplaintManager()
    {
        PluginUtility.CreateSinglton<ComplaintManager>();
    }

    public void Complain(PlayerInfo _PlayerInfo, ComplaintType _Complaint, Action _Done = null)
    {
        if (m_Complaints.ContainsKey(_PlayerInfo.ID))
        {
            // Flags are ORed in, so complaining twice about the same thing changes nothing.
            m_Complaints[_PlayerInfo.ID] |= _Complaint;
        }
        else
        {
            m_Complaints.Add(_PlayerInfo.ID, _Complaint);
        }

        // The complaint is recorded before sending, whatever the outcome of the post.
        SendComplaint(_PlayerInfo, _Complaint, _Done);
    }

    public bool HasComplaint(ulong _ID, ComplaintType _Complaint)
    {
        if (m_Complaints.ContainsKey(_ID))
        {
            // Every requested bit must be set: with stored 5 and a request of Avatar | Status (3),
            // 5 & 3 is 1, so the result is false. Asking for None is true for any known ID.
            return ((m_Complaints[_ID] & _Complaint) == _Complaint);
        }

        return false;
    }

    public void Uninitialize()
    {
        m_Complaints.Clear();
    }

    void Awake()
    {
        instance = this;
    }

    private void SendComplaint(PlayerInfo _PlayerInfo, ComplaintType _Complaint, Action _Done = null)
    {
        // Only the first matching flag, in the order Avatar, Status, Behave, Trading, is sent;
        // Status | Behave sends just Status. With no flag, _Done is called at once.
        if ((_Complaint & ComplaintType.Avatar) == ComplaintType.Avatar)
        {
            StartCoroutine(SendCoroutine("Avatar", _PlayerInfo.ID.ToString(), _PlayerInfo.Avatar, null, _Done, String.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/avatar", AppConfig.SUPPORT_DOMAIN_NAME)));
        }
        else if ((_Complaint & ComplaintType.Status) == ComplaintType.Status)
        {
            StartCoroutine(SendCoroutine("Status", _PlayerInfo.ID.ToString(), null, _PlayerInfo.Status, _Done, String.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/status", AppConfig.SUPPORT_DOMAIN_NAME)));
        }
        else if ((_Complaint & ComplaintType.Behave) == ComplaintType.Behave)
        {
            StartCoroutine(SendCoroutine("Behave", _PlayerInfo.ID.ToString(), null, null, _Done, String.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/chat", AppConfig.SUPPORT_DOMAIN_NAME)));
        }
        else if ((_Complaint & ComplaintType.Trading) == ComplaintType.Trading)
        {
            StartCoroutine(SendCoroutine("Trading", _PlayerInfo.ID.ToString(), null, null, _Done, String.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/trade", AppConfig.SUPPORT_DOMAIN_NAME)));
        }
        else
        {
            if (_Done != null) _Done();
        }
    }

    private IEnumerator SendCoroutine(string _Topic, string _DisturberId, string _Avatar, string _Status, Action _Done, string _Path)
    {
        UIProcessing.Instantiate();

        // Always waits at least one frame, even when already connected.
        do { yield return new WaitForEndOfFrame(); }
        while (!GameClient.instance.IsConnected);

        WWWForm form = new WWWForm();
        form.AddField("token", Account.instance.AuthToken);
        form.AddField("account_id", Account.instance.ID.ToString());
        form.AddField("topic", _Topic);
        form.AddField("project", HWUtils.getBundleDisplayName());

        // Empty or null values leave their field out of the form.
        if (!String.IsNullOrEmpty(_DisturberId))
            form.AddField("disturber_id", _DisturberId);

        if (!String.IsNullOrEmpty(_Status))
            form.AddField("disturber_status", _Status);

        if (!String.IsNullOrEmpty(_Avatar))
            form.AddField("disturber_avatar", _Avatar);

        // _Done and the overlay removal both run in HttpManager's response callback.
        HttpManager.POST("complaint sender", _Path, form, www => { if (_Done != null) _Done(); UIProcessing.DestroyInstance(); });
    }
}
