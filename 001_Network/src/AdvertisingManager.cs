using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Banner and interstitial ads of the lobby and the poker table. A screen asks for the banners of
/// its location (RequestNewAd, with the free rects it can give them); once they have loaded, it
/// builds them into its own nodes (CreateAdView). The ad network is a plain stand-in in this build:
/// it never has a banner or an interstitial to give, so requests end with nothing to show and the
/// screens keep their default look.
/// </summary>
public class AdvertisingManager : MonoBehaviour
{
	#region Nested types

	/// <summary>Where an ad is shown.</summary>
	public enum AdLocation
	{
		LOBBY,
		BUTTONS,
		OBSERVER,
		PLAYER,
	}

	/// <summary>
	/// A free area a screen offers for a banner: its rect and its place name (e.g.
	/// "lobby_center_rect"; the banner's place id is the name without "_rect").
	/// </summary>
	public class BannerMetrics
	{
		public Rect Rect { get; private set; }
		public string Name { get; private set; }

		/// <summary>The place id the banner of this area reports (e.g. "lobby_center").</summary>
		public string PlaceID
		{
			get { return Name.EndsWith(RECT_SUFFIX) ? Name.Substring(0, Name.Length - RECT_SUFFIX.Length) : Name; }
		}

		public BannerMetrics(Rect _Rect, string _Name)
		{
			Rect = _Rect;
			Name = _Name ?? string.Empty;
		}
	}

	/// <summary>
	/// Gives the node that holds the banner of _PlaceID (null: the place is not shown now).
	/// </summary>
	public delegate UINode GetGroupForBannerHandler(Rect _BannerRect, string _PlaceID);

	/// <summary>One loaded banner: its place, rect, picture and the page a tap opens.</summary>
	private class Banner
	{
		public string PlaceID;
		public Rect Rect;
		public string ImageUrl;
		public string ClickUrl;
	}

	#endregion

	#region Constants

	private const string RECT_SUFFIX = "_rect";

	#endregion

	#region Fields

	private static AdvertisingManager m_Instance;

	private readonly Dictionary<AdLocation, List<Banner>> m_Banners = new Dictionary<AdLocation, List<Banner>>();
	private readonly Dictionary<AdLocation, List<UINode>> m_Views = new Dictionary<AdLocation, List<UINode>>();
	private readonly Dictionary<AdLocation, Action> m_PendingRequests = new Dictionary<AdLocation, Action>();

	#endregion

	#region Properties

	/// <summary>The manager; made on first use and kept across scenes.</summary>
	public static AdvertisingManager instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = PluginUtility.CreateSinglton<AdvertisingManager>();
			}
			return m_Instance;
		}
	}

	#endregion

	#region Unity

	private void Awake()
	{
		m_Instance = this;
	}

	private void OnDestroy()
	{
		ClearAds();
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Asks the ad network for banners for the areas of _Location. _OnLoaded runs once they have
	/// loaded; when the network has none, it is not called and the screen keeps its look.
	/// </summary>
	public void RequestNewAd(AdLocation _Location, List<BannerMetrics> _Metrics, Action _OnLoaded)
	{
		m_PendingRequests[_Location] = _OnLoaded;

		List<Banner> banners = FetchBanners(_Location, _Metrics ?? new List<BannerMetrics>());
		if (banners.Count == 0)
		{
			Print.Log("Ads: no banner for " + _Location);
			m_Banners.Remove(_Location);
			m_PendingRequests.Remove(_Location);
			return;
		}

		m_Banners[_Location] = banners;
		Action onLoaded;
		if (m_PendingRequests.TryGetValue(_Location, out onLoaded))
		{
			m_PendingRequests.Remove(_Location);
			if (onLoaded != null)
			{
				onLoaded();
			}
		}
	}

	/// <summary>
	/// Builds the loaded banners of _Location into the nodes _GetGroup gives, within _ViewPort.
	/// _OnShow and _OnHide get the place id when a banner appears or goes. Returns the banner
	/// nodes (empty when nothing has loaded).
	/// </summary>
	public List<UINode> CreateAdView(GetGroupForBannerHandler _GetGroup, Rect _ViewPort, AdLocation _Location, Action<string> _OnShow = null, Action<string> _OnHide = null)
	{
		List<UINode> nodes = new List<UINode>();
		List<Banner> banners;
		if (_GetGroup == null || !m_Banners.TryGetValue(_Location, out banners))
		{
			return nodes;
		}

		foreach (Banner banner in banners)
		{
			UINode group = _GetGroup(banner.Rect, banner.PlaceID);
			if (group.IsNULL())
			{
				continue;
			}

			Rect rect = ClipTo(banner.Rect, _ViewPort);
			string clickUrl = banner.ClickUrl;
			UIButton node = UIButton.Create(group, "ad_" + banner.PlaceID, rect, string.Empty, UIStyle.none, () =>
			{
				if (!string.IsNullOrEmpty(clickUrl))
				{
					UrlProcessor.Open(clickUrl, true);
				}
			});
			UIImage.Create(node, "ad_image", new Rect(0f, 0f, rect.width, rect.height), AtlasManager.instance.PrefetchAdBanner(banner.ImageUrl));

			string placeID = banner.PlaceID;
			node.OnRemove += _Node =>
			{
				if (_OnHide != null)
				{
					_OnHide(placeID);
				}
			};
			nodes.Add(node);

			if (_OnShow != null)
			{
				_OnShow(banner.PlaceID);
			}
		}

		List<UINode> views;
		if (!m_Views.TryGetValue(_Location, out views))
		{
			views = new List<UINode>();
			m_Views[_Location] = views;
		}
		views.AddRange(nodes);

		return nodes;
	}

	/// <summary>
	/// Shows a full-screen ad at _Location when the network has one ready; none in this build.
	/// </summary>
	public void RequestAndShowInterstitial(AdLocation _Location)
	{
		if (!FetchInterstitial(_Location))
		{
			Print.Log("Ads: no interstitial for " + _Location);
		}
	}

	/// <summary>
	/// Forgets every loaded banner and pending request and removes the banner nodes still shown
	/// (at login and logout).
	/// </summary>
	public void ClearAds()
	{
		foreach (List<UINode> views in m_Views.Values)
		{
			foreach (UINode view in views)
			{
				if (view.IsNotNULL())
				{
					view.Remove();
				}
			}
		}

		m_Views.Clear();
		m_Banners.Clear();
		m_PendingRequests.Clear();
	}

	#endregion

	#region Ad network

	/// <summary>
	/// The ad network's answer for the areas of _Location. The network is a stand-in with no
	/// inventory, so the answer is always empty.
	/// </summary>
	private List<Banner> FetchBanners(AdLocation _Location, List<BannerMetrics> _Metrics)
	{
		return new List<Banner>();
	}

	/// <summary>
	/// Whether the network showed an interstitial; the stand-in has none.
	/// </summary>
	private bool FetchInterstitial(AdLocation _Location)
	{
		return false;
	}

	private static Rect ClipTo(Rect _Rect, Rect _ViewPort)
	{
		if (_ViewPort.width <= 0f || _ViewPort.height <= 0f)
		{
			return _Rect;
		}

		float width = Mathf.Min(_Rect.width, _ViewPort.width);
		float height = Mathf.Min(_Rect.height, _ViewPort.height);
		return new Rect(_Rect.x, _Rect.y, width, height);
	}

	#endregion
}
