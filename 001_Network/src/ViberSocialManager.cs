using System;
using System.Collections.Generic;
using Promises;
using UnityEngine;

/// <summary>
/// Viber as the social network. The Viber app opens this one with its session token, which
/// Account keeps (Account.ViberToken, from the shared data of the Viber app); there is a session
/// when it holds one. This build has no Viber app, so there is none (not signed in) unless a
/// caller sets Account.instance.ViberToken. A login with a session sends LOGINVIBER -t{token};
/// after any login the session is tied to the player's account (VALIDATEVIBERPROFILE). Viber gives
/// no friend list to the app; invites go out as a Viber message the user forwards.
/// </summary>
public class ViberSocialManager : FriendListProviderSocialManager
{
	#region Constants
	private const string INVITE_URL = "viber://forward?text={0}";
	#endregion

	#region Properties
	public override AccountType AccountType
	{
		get { return AccountType.Viber; }
	}

	public override string SocialName
	{
		get { return "Viber"; }
	}

	public override bool IsLoginValid
	{
		get { return !string.IsNullOrEmpty(Token); }
	}

	public override bool CanGetFriends
	{
		get { return false; }
	}

	private string Token
	{
		get { return Account.instance != null ? Account.instance.ViberToken : null; }
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Before LOGINTOKEN of a Viber account: the Viber session must still be there, or the stored
	/// game token belongs to a user who left Viber.
	/// </summary>
	public Promise CheckTokenValidity()
	{
		var valid = new Deferred();
		if (IsLoginValid)
			valid.Success();
		else
			valid.Fail("VIBER_NOT_SIGNED_IN");
		return valid;
	}

	/// <summary>
	/// After a login: ties the Viber session, if any, to the logged account.
	/// </summary>
	public void OnLogin(Network.Packets.Login.ResponseArgs _Response)
	{
		if (!IsLoginValid || GameClient.instance == null)
			return;
		Print.Log(string.Format("Viber: session tied to player {0}", _Response.Player != null ? _Response.Player.ID : 0UL));
		GameClient.instance.Send(new Network.Packets.ValidateViberProfile(Token));
	}

	/// <summary>
	/// After a logout: the invited cache belongs to the player who left.
	/// </summary>
	public void OnLogout()
	{
		LoadInvitedFriendsCache();
	}
	#endregion

	#region Network
	protected override Promise SignIn()
	{
		return CheckTokenValidity();
	}

	protected override void SignOut()
	{
		if (Account.instance != null)
			Account.instance.ViberToken = string.Empty;
	}

	protected override Network.Packet CreateLoginPacket(Action<Network.Packets.Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled)
	{
		return new Network.Packets.LoginViber(Token, _Success, _Failed, _Cancelled);
	}

	protected override void RequestFriendsWithoutApp(Deferred<List<SocialFriend>> _Friends)
	{
		_Friends.Fail();
	}

	protected override void SendInvites(string _Redeem, List<SocialFriend> _Friends, Deferred _Done)
	{
		Application.OpenURL(string.Format(INVITE_URL, Uri.EscapeDataString(Language.Format("INVITE_FRIENDS_MESSAGE", _Redeem))));
		_Done.Success();
	}
	#endregion
}
