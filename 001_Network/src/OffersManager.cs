using UnityEngine;

/// <summary>
/// Free chips and coins for watching a video or completing an offer wall (the Appodeal/Fyber
/// SDKs, which the build holds as plain stand-ins). The project's config says whether the app
/// offers them (SUPPORT_VIDEOOFFERS, SUPPORT_OFFERWALL); the login announces video offers to the
/// server (AppConfig.LOGIN_PARAMS). The providers are told who the player is and what he holds,
/// which they use to pick offers.
/// </summary>
public class OffersManager : MonoBehaviour
{
	#region Properties
	public static OffersManager instance { get; private set; }

	public static bool IsSupportVideoOffers
	{
		get { return AppConfig.SUPPORT_VIDEOOFFERS; }
	}

	public static bool IsSupportOfferwall
	{
		get { return AppConfig.SUPPORT_OFFERWALL; }
	}
	#endregion

	#region Fields
	private static ulong m_UserID;
	private static double m_UserChips;
	private static double m_UserGold;
	private static int m_UserLevel;
	private static bool m_UserVip;
	#endregion

	static OffersManager()
	{
		PluginUtility.CreateSinglton<OffersManager>();
	}

	private void Awake()
	{
		instance = this;
	}

	#region Public methods
	public static void SetUserID(ulong _ID)
	{
		m_UserID = _ID;
		Print.Log("[OffersManager] user " + _ID);
	}

	/// <summary>
	/// The balances and level the offer providers target by; a null player changes nothing.
	/// </summary>
	public static void SetUserAmount(PlayerInfo _Player)
	{
		if (_Player == null)
			return;
		m_UserChips = _Player.Amount;
		m_UserGold = _Player.Gold;
		m_UserLevel = _Player.Level;
		m_UserVip = _Player.Vip;
		Print.Log(string.Format("[OffersManager] user {0}: chips {1}, gold {2}, level {3}, vip {4}", m_UserID, m_UserChips, m_UserGold, m_UserLevel, m_UserVip));
	}

	/// <summary>
	/// At logout: the providers forget the player.
	/// </summary>
	public void Uninitialize()
	{
		m_UserID = 0UL;
		m_UserChips = 0;
		m_UserGold = 0;
		m_UserLevel = 0;
		m_UserVip = false;
	}
	#endregion
}
