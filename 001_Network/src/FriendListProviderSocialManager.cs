using System;
using System.Collections.Generic;
using System.Linq;
using Promises;

/// <summary>
/// A social network that gives the player's friend list: the friends who do not play yet can be
/// invited (the invite dialog, the weekly tournament rating). The friends invited already are kept
/// per player, so that the lists can mark them.
/// </summary>
public abstract class FriendListProviderSocialManager : SocialManager
{
	#region Constants
	private const string INVITED_CACHE_KEY = "SocialInvited_{0}_{1}";
	#endregion

	#region Properties
	/// <summary>
	/// Whether the network has a session now.
	/// </summary>
	public abstract bool IsLoginValid { get; }

	/// <summary>
	/// Whether the network gives friend lists to this app.
	/// </summary>
	public abstract bool CanGetFriends { get; }

	/// <summary>
	/// How many friends one invite may name; null when the network sets no limit.
	/// </summary>
	public virtual int? InviteLimit
	{
		get { return null; }
	}
	#endregion

	#region Fields
	private HashSet<string> m_InvitedFriends = new HashSet<string>();
	#endregion

	#region Public methods
	/// <summary>
	/// Makes the network ready for friend requests: signs in when there is no session.
	/// </summary>
	public Promise DoInit()
	{
		if (IsLoginValid)
		{
			var ready = new Deferred();
			ready.Success();
			return ready;
		}
		return SignIn();
	}

	/// <summary>
	/// The friends who do not have the app. Fails with no reason (the caller shows its own text)
	/// when there is no session or no friend list.
	/// </summary>
	public Deferred<List<SocialFriend>> GetFriendsWithoutApp()
	{
		var friends = new Deferred<List<SocialFriend>>();
		if (!IsLoginValid || !CanGetFriends)
		{
			friends.Fail();
			return friends;
		}
		RequestFriendsWithoutApp(friends);
		return friends;
	}

	/// <summary>
	/// Invites friends to the game with the player's redeem code; with no friends named, the
	/// network lets the player choose. Those invited are added to the cache.
	/// </summary>
	public Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null)
	{
		var invited = new Deferred();
		if (!IsLoginValid)
		{
			invited.Fail();
			return invited;
		}
		List<SocialFriend> friends = _Friends;
		if (friends != null && InviteLimit.HasValue && friends.Count > InviteLimit.Value)
			friends = friends.Take(InviteLimit.Value).ToList();
		invited.OnSuccess(() =>
		{
			if (friends != null)
			{
				foreach (SocialFriend friend in friends)
					AddInvitedFriendToCache(friend);
			}
		});
		SendInvites(_Redeem ?? string.Empty, friends, invited);
		return invited;
	}

	public void AddInvitedFriendToCache(SocialFriend _Friend)
	{
		if (_Friend == null || string.IsNullOrEmpty(_Friend.ID))
			return;
		if (m_InvitedFriends.Add(_Friend.ID))
			PlayerPrefsController.SetString(InvitedCacheKey, string.Join(",", m_InvitedFriends.ToArray()));
	}

	/// <summary>
	/// Reads the friends the logged player has invited (at each login).
	/// </summary>
	public void LoadInvitedFriendsCache()
	{
		m_InvitedFriends.Clear();
		string saved = PlayerPrefsController.GetString(InvitedCacheKey, string.Empty);
		foreach (string id in saved.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			m_InvitedFriends.Add(id);
	}
	#endregion

	#region Network
	/// <summary>
	/// Asks the network for the friends without the app and resolves _Friends.
	/// </summary>
	protected abstract void RequestFriendsWithoutApp(Deferred<List<SocialFriend>> _Friends);

	/// <summary>
	/// Sends the invites through the network and resolves _Done.
	/// </summary>
	protected abstract void SendInvites(string _Redeem, List<SocialFriend> _Friends, Deferred _Done);

	#endregion

	private string InvitedCacheKey
	{
		get { return string.Format(INVITED_CACHE_KEY, SocialName, Account.instance != null ? Account.instance.ID : 0UL); }
	}
}
