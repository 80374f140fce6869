using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The "invite friends to the app" program: the invite offers of the player (reward, redeem code,
/// progress) come from the game's web service, and an invitation with the redeem code goes out by
/// SMS, e-mail (the device's own apps) or through the social network the player is signed in to.
/// </summary>
public static class InviteManager
{
	#region Constants

	/// <summary>The web service that lists the player's invite offers as &lt;INVITE/&gt; nodes.</summary>
	private const string INVITE_INFO_URL = "base.{0}/poker/automation/invite_info.php";

	#endregion

	#region Properties

	/// <summary>
	/// True when at least one way to invite exists: the invite buttons and pages are shown then.
	/// </summary>
	public static bool IsSupport
	{
		get { return IsSMSAvailable || IsEmailAvailable || IsSocialAbailable; }
	}

	/// <summary>The device can hand a text message to its SMS app (phones).</summary>
	public static bool IsSMSAvailable
	{
		get { return IsPhone; }
	}

	/// <summary>The device can hand a letter to its mail app.</summary>
	public static bool IsEmailAvailable
	{
		get { return IsPhone; }
	}

	/// <summary>The signed-in social network can invite friends.</summary>
	public static bool IsSocialAbailable
	{
		get { return SocialInviter != null; }
	}

	private static bool IsPhone
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	private static IFriendsInviter SocialInviter
	{
		get { return SocialManager.Instance as IFriendsInviter; }
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Asks the web service for the player's invite offers. _Success gets the list (possibly empty);
	/// _Failed gets the reason when the service cannot be reached or answers nonsense.
	/// </summary>
	public static void LoadInviteInfo(Action<List<InviteInfo>> _Success, Action<string> _Failed)
	{
		string url = AppConfig.DEFAULT_HTTP_SCHEME + string.Format(INVITE_INFO_URL, AppConfig.AUTOMATION_DOMAIN_NAME)
			+ "?" + Utility.GetRequestParams(true)
			+ "&clientType=" + WWW.EscapeURL(AppConfig.CLIENT_TYPE)
			+ "&userID=" + (Account.instance != null ? Account.instance.ID.ToString() : "0");

		HttpManager.GET("invite info", url, _Request =>
		{
			List<InviteInfo> invites = null;
			string error = null;
			if (_Request == null || !_Request.isSuccess)
			{
				error = _Request != null && !string.IsNullOrEmpty(_Request.error) ? _Request.error : Language.Get("ERROR");
			}
			else
			{
				try
				{
					invites = ParseInviteInfo(_Request.text);
				}
				catch (Exception e)
				{
					Print.LogException(e);
					error = e.Message;
				}
			}

			if (invites != null)
			{
				if (_Success != null)
				{
					_Success(invites);
				}
			}
			else
			{
				Print.LogError("Invite info failed: " + error);
				if (_Failed != null)
				{
					_Failed(error);
				}
			}
		});
	}

	/// <summary>
	/// Opens the SMS app with the invitation text holding _Redeem; the player picks the receivers.
	/// </summary>
	public static void InviteBySMS(string _Redeem)
	{
		if (!IsSMSAvailable)
		{
			return;
		}

		UrlProcessor.Open("sms:?body=" + Uri.EscapeDataString(InviteText(_Redeem)));
	}

	/// <summary>
	/// Opens the mail app with the invitation letter holding _Redeem.
	/// </summary>
	public static void InviteByEMail(string _Redeem)
	{
		if (!IsEmailAvailable)
		{
			return;
		}

		string subject = Language.Get("INVITE_FRIENDS_SUBJECT", false, AppConfig.LOCALIZED_TITLE_NAME);
		UrlProcessor.Open("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(InviteText(_Redeem)));
	}

	/// <summary>
	/// Invites friends through the signed-in social network, which lets the player choose them.
	/// </summary>
	public static void InviteBySocial(string _Redeem)
	{
		IFriendsInviter inviter = SocialInviter;
		if (inviter == null)
		{
			return;
		}

		inviter.InviteFriends(_Redeem)
			.OnSuccess(() => Print.Log("Social invite sent"))
			.OnFail(() => Print.LogWarning("Social invite failed"));
	}

	#endregion

	#region Private methods

	private static string InviteText(string _Redeem)
	{
		return Language.Format("INVITE_FRIENDS_MESSAGE", _Redeem ?? string.Empty);
	}

	/// <summary>
	/// Reads every &lt;INVITE/&gt; node of the answer, wherever it sits (e.g. &lt;INVITES&gt; or the
	/// server's /R/P form).
	/// </summary>
	private static List<InviteInfo> ParseInviteInfo(string _Text)
	{
		if (string.IsNullOrEmpty(_Text))
		{
			throw new Exception(Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, "Empty invite info"));
		}

		XDocument document = XDocument.Parse(_Text);
		return document.Descendants("INVITE").Select(_Node => new InviteInfo(_Node)).ToList();
	}

	#endregion
}
