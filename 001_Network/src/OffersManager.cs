using System;
using System.Collections.Generic;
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

	/// <summary>The free offers of the last answer for each store page (chips, coins).</summary>
	private static Dictionary<StoreItem.ItemType, List<FreeItem>> m_FreeOffers = new Dictionary<StoreItem.ItemType, List<FreeItem>>();

	/// <summary>The network of the video last requested (and shown next).</summary>
	private static VideoProvider m_VideoProvider;
	#endregion

	static OffersManager()
	{
		PluginUtility.CreateSinglton<OffersManager>();
	}

	private void Awake()
	{
		instance = this;
	}

	/// <summary>The video network's answers (queued off the main thread) are passed on every frame.</summary>
	private void Update()
	{
		if (m_VideoProvider != null)
			m_VideoProvider.Update();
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
		m_FreeOffers.Clear();
		if (m_VideoProvider != null)
		{
			m_VideoProvider.Uninitialize();
			m_VideoProvider = null;
		}
	}

	/// <summary>
	/// Whether the last answer for that store page held free offers (the page then shows an unread mark).
	/// </summary>
	public static bool HasOffers(StoreItem.ItemType _Type)
	{
		List<FreeItem> offers;
		return m_FreeOffers.TryGetValue(_Type, out offers) && offers.Count > 0;
	}

	/// <summary>
	/// Asks for the free offers of a store page (_Type: chips or coins). _Success gets the offers, which
	/// the store puts before its paid tiers; _Fail gets the reason when the app offers neither videos nor
	/// an offer wall. The page's one offer is its free item "FREE_ITEM_{TYPE}" (the id MiniButtons
	/// selects) with the video and the offer wall the app supports; the answer is kept for HasOffers.
	/// </summary>
	public void RequestFreeOffers(Action<List<FreeItem>> _Success, Action<string> _Fail, StoreItem.ItemType _Type)
	{
		if (!IsSupportVideoOffers && !IsSupportOfferwall)
		{
			if (_Fail != null)
				_Fail("Free offers are not supported");
			return;
		}
		string free = Language.Format("STORE_FREE", string.Empty).Trim();
		List<FreeItem> offers = new List<FreeItem> {
			new FreeItem(string.Empty, free, free, "FREE_ITEM_" + _Type.ToString().ToUpperInvariant(), _Type,
				IsSupportVideoOffers, 0, 0, 0, null, string.Empty, IsSupportOfferwall, 0, string.Empty)
		};
		m_FreeOffers[_Type] = offers;
		Print.Log(string.Format("[OffersManager] free offers for {0}: {1}", _Type, offers.Count));
		if (_Success != null)
			_Success(offers);
	}

	/// <summary>
	/// Asks a video network for a rewarded video of _Item: Appodeal when the app has its key, else Fyber;
	/// the network's settings come from _Item.VideoProviders under its id. _Success runs when a video is
	/// ready to show, _Fail when there is none (or no network).
	/// </summary>
	public static void RequestVideoOffers(FreeItem _Item, Action _Success, Action _Fail)
	{
		if (m_VideoProvider == null)
		{
			if (AppodealVideoProvider.IsSupport)
			{
				AppodealVideoProvider appodeal = new AppodealVideoProvider();
				appodeal.Init(AppConfig.APPODEAL_APP_KEY, m_UserID.ToString());
				m_VideoProvider = appodeal;
			}
			else if (FyberVideoProvider.IsSupport)
			{
				m_VideoProvider = new FyberVideoProvider(new SponsorPay.SponsorPayPlugin());
			}
		}
		if (m_VideoProvider == null || _Item == null)
		{
			if (_Fail != null)
				_Fail();
			return;
		}
		Dictionary<string, string> parameters = null;
		if (_Item.VideoProviders != null)
			_Item.VideoProviders.TryGetValue(m_VideoProvider.ProviderId, out parameters);
		m_VideoProvider.RequestVideo(parameters ?? new Dictionary<string, string>(), _Success, _Fail);
	}

	/// <summary>
	/// Plays the video that RequestVideoOffers got ready for _Item; _OnComplete runs when it was watched to
	/// the end (the store then refreshes its page). Without a ready video nothing plays.
	/// </summary>
	public static void ShowVideoOffer(FreeItem _Item, Action _OnComplete)
	{
		if (m_VideoProvider == null || !m_VideoProvider.VideoAvailable)
		{
			Print.Log("[OffersManager] no video is ready for " + (_Item != null ? _Item.TierID : "-"));
			return;
		}
		m_VideoProvider.ShowVideo(_OnComplete);
	}

	/// <summary>
	/// Opens the offer wall for _Item (counted as a click in the statistics). The offer wall network here
	/// is a stand-in with no wall, so nothing more opens.
	/// </summary>
	public static void ShowOfferwall(FreeItem _Item)
	{
		if (!IsSupportOfferwall || _Item == null)
			return;
		StatisticManager.LogStoreOfferwallClicked(_Item.TierID);
		Print.Log("[OffersManager] offer wall for " + _Item.TierID + ": no offer wall network");
	}
	#endregion
}
