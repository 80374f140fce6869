using Promises;
using UnityEngine;

/// <summary>
/// The social network the app signs in with, besides guest and e-mail logins. LoginManager waits
/// for Instance to exist before any SocialLogin. A kind signs in to its network (SignIn), then
/// logs in to the game server with that network's login packet; a login that makes or links an
/// account tells the kind (OnCreateAccount), and a logout of that account type signs out.
/// This build is the Viber edition (ViberLogo opens it), so the manager is a ViberSocialManager.
/// </summary>
public abstract class SocialManager : MonoBehaviour
{
	#region Properties
	public static SocialManager Instance { get; protected set; }

	/// <summary>
	/// The account type a login through this network gives.
	/// </summary>
	public abstract AccountType AccountType { get; }

	/// <summary>
	/// The network's name as the texts show it.
	/// </summary>
	public abstract string SocialName { get; }
	#endregion

	static SocialManager()
	{
		PluginUtility.CreateSinglton<ViberSocialManager>();
	}

	protected virtual void Awake()
	{
		Instance = this;
	}

	#region Public methods
	/// <summary>
	/// Signs in to the network, then logs in to the game server with its token (connecting first,
	/// as every login does). Fails with the network's reason when the sign-in does.
	/// </summary>
	public Promise<Network.Packets.Login.ResponseArgs> GameLogin()
	{
		return SignIn().Then<Network.Packets.Login.ResponseArgs>(() =>
		{
			Account.instance.SetAuthData(string.Empty, this.AccountType);

			return LoginManager.LoginConnect(() =>
			{
				var sendLoginPacket = new Deferred<Network.Packets.Login.ResponseArgs>();

				GameClient.instance.Send(CreateLoginPacket(
					sendLoginPacket.Success,
					sendLoginPacket.Fail,
					sendLoginPacket.Cancel));

				return sendLoginPacket;
			});
		});
	}

	/// <summary>
	/// The player logged out of an account of this type; _Quit when the app is closing.
	/// </summary>
	public virtual void Logout(bool _Quit)
	{
		Print.Log(string.Format("{0}: logout{1}", SocialName, _Quit ? " (quit)" : string.Empty));
		SignOut();
	}

	/// <summary>
	/// The login made a new game account for the network's user, or linked one to it.
	/// </summary>
	public virtual void OnCreateAccount(Network.Packets.Login.ResponseArgs _Response)
	{
		Print.Log(string.Format("{0}: account {1} {2}", SocialName,
			_Response.Player != null ? _Response.Player.ID : 0UL,
			_Response.AccountCreated ? "created" : "linked"));
	}
	#endregion

	#region Network
	/// <summary>
	/// Signs in to the network; succeeds when a session is there to log in with.
	/// </summary>
	protected abstract Promise SignIn();

	/// <summary>
	/// Ends the network session.
	/// </summary>
	protected abstract void SignOut();

	/// <summary>
	/// The game server's login packet of this network, with the session's token.
	/// </summary>
	protected abstract Network.Packet CreateLoginPacket(System.Action<Network.Packets.Login.ResponseArgs> _Success, System.Action<string> _Failed, System.Action _Cancelled);
	#endregion
}
