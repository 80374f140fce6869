/*
 * Loads the list of purchasable store tiers and starts purchases, as an abstract Unity component
 * whose platform subclasses supply the store-specific parts. RequestStoreTiers picks a route: with
 * a store installed it waits up to five seconds for the subclass to set IsSupported, then either
 * loads tiers with store validation or falls back to loading them unvalidated when
 * AppConfig.STORE_HOST is set. LoadPageItems either wraps a fixed list of IDs for
 * ValidateStoreTiers or fetches a JSON list over HTTP and turns it into tiers with
 * ParseStoreTiers. Purchase sends a tier to the subclass DoPurchase (after storing giftee and item
 * in shared fields), to a browser page, to a game-server BuyItem packet for coin items, or to a
 * URL on the automation domain. Subclasses report outcomes through ProductPurchaseSuccess and
 * ProductPurchaseFailed, which close the processing overlay and raise EventSink events.
 */
using Network;
using Network.Packets;

using UnityEngine;

using Random = System.Random;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using System.Linq;

public abstract class PaymentManager : MonoBehaviour
{

    #region public_methods

    /// <summary>
    /// Static access point; nothing in this class assigns it, so whatever code sets it decides
    /// which platform subclass serves the store.
    /// </summary>
    public static PaymentManager instance { get; set; }

    /// <summary>
    /// Set by Purchase just before DoPurchase, so the subclass can read the recipient and tier of
    /// the purchase in flight; nothing here clears them, so they keep the last purchase sent to
    /// DoPurchase.
    /// </summary>
    protected PlayerInfo m_Giftee;
    protected StoreTier m_Item;

    /// <summary>
    /// Written only by subclasses through the protected setter; this class only reads its own
    /// backing field.
    /// </summary>
    public bool IsInitialized
    {
        get
        {
            return m_IsInitialized;
        }

        protected set
        {
            m_IsInitialized = value;
        }
    }

    /// <summary>
    /// Three states: null means the subclass has not reported yet, and WaitForSupportedCoroutine
    /// polls until it becomes non-null. A null still present after the timeout is treated like
    /// false by RequestStoreTiers and Purchase.
    /// </summary>
    public bool? IsSupported
    {
        get
        {
            return m_IsSupported;
        }

        protected set
        {
            m_IsSupported = value;
        }
    }

    #endregion

    #region enums

    /// <summary>
    /// Decides what happens when a store is installed but not supported: Error fails the request,
    /// Browser falls back to STORE_HOST for tier loading and to opening the item page for
    /// purchases.
    /// </summary>
    public enum ErrorHandler
    {
        Error,
        Browser,
    }

    #endregion

    private bool? m_IsSupported = null;
    private bool m_IsInitialized = false;
    /// <summary>
    /// Seconds of real time, so it is not affected by Time.timeScale.
    /// </summary>
    private const float IS_SUPPORTED_WAIT_TIMEOUT = 5f;

    /// <summary>
    /// Builds a new old-format descriptor on every access, whose GetParams start with type=json.
    /// </summary>
    public ItemRequestDesc VIPItemsRequest { get { return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.VIP_URL, StoreItem.ItemType.VIP); } }
    public abstract bool GiftPurchaseAvaible { get; }
    public abstract bool IsStoreInstalled { get; }
    public abstract ErrorHandler StoreErrorHandler { get; }

    public abstract void CompletePreviousTransactions();
    public abstract void Initialize();
    public abstract void Uninitialize();

    /// <summary>
    /// Lets the subclass release its store connection whenever this component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Uninitialize();
    }

    private void OnApplicationPause(bool _Pause)
    {
    }

    /// <summary>
    /// Subclass contract: receives the tiers and reports through _Success or _Failed. When called
    /// from LoadPageItems, an exception thrown synchronously is caught and passed to _Failed.
    /// </summary>
    protected abstract void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed);

    /// <summary>
    /// Example: store installed, IsSupported still null after five seconds, handler Browser and
    /// STORE_HOST set, so tiers load by URL without validation; with STORE_HOST empty the
    /// TIERS_NOT_SUPPORTED metric is sent and _Failure gets the localized error. _Failure is called
    /// here without a null check.
    /// </summary>
    public void RequestStoreTiers(ItemRequestDesc _Request, Rect _DesiredRect, Action<List<StoreTier>> _Success, Action<string> _Failure)
    {
        MetricsManager.instance.Send(MetricsEventType.TIERS_START_REQUEST, null);

        if (IsStoreInstalled)
        {
            // The callback runs whether the wait ended by a reported value or by the timeout, so
            // both cases must be handled inside it.
            WaitForSupported(() =>
            {
                if (IsSupported.HasValue && IsSupported.Value)
                {
                    StartCoroutine(LoadPageItems(_Request, _DesiredRect, _Success, _Failure, false));
                    MetricsManager.instance.Send(MetricsEventType.TIERS_REQUESTED, null);
                }
                else if (StoreErrorHandler != ErrorHandler.Browser || !LoadItemsFromStoreHost(_Request, _DesiredRect, _Success, _Failure))
                {
                    MetricsManager.instance.Send(MetricsEventType.TIERS_NOT_SUPPORTED, null);
                    _Failure(Language.Get("ERROR_CANT_ACCESS_TO_STORE"));
                }
            });
        }
        else
        {
            if (!LoadItemsFromStoreHost(_Request, _DesiredRect, _Success, _Failure))
            {
                Print.LogError("Store is not installed and STORE_HOST is empty.");
                // Only this route marks the store as unsupported; later checks of IsSupported then
                // skip the waiting loop.
                IsSupported = false;

                _Failure(Language.Get("ERROR_CANT_ACCESS_TO_STORE"));
            }
        }
    }

    /// <summary>
    /// If IsSupported already has a value, _OnComplete runs before StartCoroutine returns, because
    /// Unity runs a coroutine body up to its first yield at once.
    /// </summary>
    protected void WaitForSupported(Action _OnComplete)
    {
        StartCoroutine(WaitForSupportedCoroutine(_OnComplete));
    }

    /// <summary>
    /// Returns false with no side effects when STORE_HOST is empty; otherwise starts an unvalidated
    /// load and returns true, so the result tells the caller whether a fallback began. The host
    /// only gates the fallback; the request still goes to _Request.Url.
    /// </summary>
    private bool LoadItemsFromStoreHost(ItemRequestDesc _Request, Rect _DesiredRect, Action<List<StoreTier>> _Success, Action<string> _Failure)
    {
        if (string.IsNullOrEmpty(AppConfig.STORE_HOST))
        {
            return false;
        }

        Print.LogError("Store is not installed. Loading items by url.");
        StartCoroutine(LoadPageItems(_Request, _DesiredRect, _Success, _Failure, true));
        MetricsManager.instance.Send(MetricsEventType.TIERS_REQUESTED, null);
        return true;
    }

    private IEnumerator WaitForSupportedCoroutine(Action _OnComplete)
    {
        float time = Time.realtimeSinceStartup;
        // Checked once per frame at end of frame until a value arrives or five seconds of
        // realtimeSinceStartup pass.
        while (!IsSupported.HasValue && Time.realtimeSinceStartup - time < IS_SUPPORTED_WAIT_TIMEOUT)
        {
            yield return new WaitForEndOfFrame();
        }

        if (_OnComplete != null)
        {
            _OnComplete();
        }
    }

    /// <summary>
    /// Two modes: a descriptor with item IDs skips HTTP entirely, while any other descriptor
    /// fetches a JSON list from its Url. _WithoutStoreValidation is only read in the HTTP mode.
    /// </summary>
    private IEnumerator LoadPageItems(ItemRequestDesc _Request, Rect _DesiredRect, Action<List<PaymentManager.StoreTier>> _Success, Action<string> _Failed, bool _WithoutStoreValidation)
    {
        // In this mode every ID becomes a placeholder tier carrying only ItemID (type None, zero
        // cost, buy button and description flags true, clear colour) for the subclass to fill
        // during validation; the coroutine never yields here.
        if (_Request.ItemsToRequest != null && _Request.ItemsToRequest.Length > 0)
        {
            try
            {
                ValidateStoreTiers(
                    _Request.ItemsToRequest
                        .Select(x => new PaymentManager.StoreTier(null, null, null, null, x, StoreItem.ItemType.None, null, 0, 0, 0L, 0.0, true, null, true, null, false, null, null, StoreItem.BadgeType.None, 0, null, Color.clear))
                        .ToList(), 
                    _Success,
                    _Failed);
            }
            catch (Exception e)
            {
                Print.LogException(e);
                if (_Failed != null)
                {
                    _Failed(e.Message);
                }
            }
        }
        else
        {
            // These five keys are added before GetParams, so a GetParams key equal to one of them
            // makes Add throw ArgumentException before the request is sent.
            Dictionary<string, string> postData = new Dictionary<string, string>();

            postData.Add("clientType", AppConfig.CLIENT_TYPE);

            postData.Add("userID", Account.instance.ID.ToString());
            postData.Add("desired_width", _DesiredRect.width.ToString());
            postData.Add("desired_height", _DesiredRect.height.ToString());

            postData.Add("platform", PaymentPlatform);
            foreach (KeyValuePair<string, string> entry in _Request.GetParams)
            {
                postData.Add(entry.Key, entry.Value);
            }

            var postDataList = new List<string>();
            foreach (var kvp in postData)
            {
                // Pairs are joined as key=value with no escaping, so keys and values must already
                // be URL-safe.
                postDataList.Add(kvp.Key + "=" + kvp.Value);
            }

            string supportedTests = string.Empty;
            // Appended only for a non-empty list; for tests A and B the suffix is
            // "&supported_tests=A,B".
            if (ABTest.SupportedTests != null && ABTest.SupportedTests.Count > 0)
            {
                supportedTests = "&supported_tests=" + string.Join(",", ABTest.SupportedTests.ToArray());
            }

            string affectedGroups = string.Empty;
            // Likewise optional; groups 3 and 7 give "&affected_test_groups=3,7".
            if (Account.instance.ABTest != null && Account.instance.ABTest.AffectedGroups != null && Account.instance.ABTest.AffectedGroups.Count != 0)
            {
                affectedGroups = "&affected_test_groups=" + string.Join(",", Account.instance.ABTest.AffectedGroups.Select(number => number.ToString()).ToArray());
            }

            HttpManager.Request request = null;
            // For an old-format request the query holds the common params from
            // Utility.GetRequestParams, then clientType, userID, desired_width, desired_height,
            // platform and type=json, then the fixed badges_support=2 and iconSet=2 flags and any
            // test suffixes.
            yield return HttpManager.GETCoroutine(
                "shop items list",
                _Request.Url + "?" + Utility.GetRequestParams(true) + "&" + string.Join("&", postDataList.ToArray()) + "&badges_support=2&iconSet=2" + supportedTests + affectedGroups,
                result => request = result);

            try
            {
                // A request left null by the callback raises an exception here that the outer
                // catch reports like any other load error.
                if (request.isDone && string.IsNullOrEmpty(request.error))
                {
                    List<StoreTier> itemsList = null;
                    // Parse, empty-list and validation errors stop at this inner catch, so they
                    // reach _Failed without the TIERS_RECV_ERROR metric; only transport failures
                    // get that metric.
                    try
                    {
                        itemsList = ParseStoreTiers(MiniJSON.Deserialize(request.text) as IList, _Request.NewFormat, _Request.ItemType);
                        // A null or non-list response parses to an empty list, so it fails here as
                        // items not found.
                        if (itemsList == null || itemsList.Count == 0)
                        {
                            throw new Exception(Language.Get("ERROR_ITEMS_NOT_FOUND"));
                        }
                        MetricsManager.instance.Send(MetricsEventType.TIERS_RECEIVED, new Dictionary<string, string> { { "count", itemsList.Count.ToString() } });
                        // The store-host fallback hands back the parsed tiers directly; the normal
                        // route lets the subclass check them first.
                        if (!_WithoutStoreValidation)
                        {
                            ValidateStoreTiers(itemsList, _Success, _Failed);
                        }
                        else if (_Success != null)
                        {
                            _Success(itemsList);
                        }
                    }
                    catch (Exception e)
                    {
                        Print.LogError(e.Message);
                        if (_Failed != null)
                        {
                            _Failed(e.Message);
                        }
                    }
                }
                else
                {
                    // Thrown into the outer catch, which logs, sends TIERS_RECV_ERROR and calls
                    // _Failed.
                    throw new Exception(Language.Get("ERROR_CANT_ACCESS_TO_STORE"));
                }
            }
            catch (Exception e)
            {
                Print.LogException(e);
                MetricsManager.instance.Send(MetricsEventType.TIERS_RECV_ERROR, new Dictionary<string, string> { { "text", e.Message } });
                if (_Failed != null)
                {
                    _Failed(e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Describes one tier request; the private constructors force use of the three factories.
    /// NewFormat selects both the format parameter sent and which JSON field names ParseStoreTiers
    /// reads.
    /// </summary>
    public class ItemRequestDesc
    {
        /// <summary>
        /// Rebuilt from AppConfig on each access, so the URLs follow the current scheme and domain
        /// settings.
        /// </summary>
        public static string TYPE_SPECIFIC_URL { get { return string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/list_goods.php", AppConfig.AUTOMATION_DOMAIN_NAME); } }
        public static string COINS_URL { get { return string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/buy_gold_actions.php", AppConfig.AUTOMATION_DOMAIN_NAME); } }
        public static string CHIPS_URL { get { return string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/buy_chips_actions.php", AppConfig.AUTOMATION_DOMAIN_NAME); } }
        public static string VIP_URL { get { return string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/buy_vip_actions.php", AppConfig.AUTOMATION_DOMAIN_NAME); } }

        public StoreItem.ItemType ItemType { get; private set; }
        public bool NewFormat { get; private set; }
        public string Url { get; private set; }
        public string[] ItemsToRequest { get; private set; }

        public Dictionary<string, string> GetParams { get; private set; }

        public static ItemRequestDesc UrlSpecificRequest(string _Url, StoreItem.ItemType _ItemType)
        {
            return new ItemRequestDesc(_Url, false, _ItemType);
        }

        /// <summary>
        /// Example: TypeSpecificRequest("x", t) gives NewFormat true and GetParams {format=json,
        /// type=x}.
        /// </summary>
        public static ItemRequestDesc TypeSpecificRequest(string _Type, StoreItem.ItemType _ItemType)
        {
            ItemRequestDesc request = new ItemRequestDesc(TYPE_SPECIFIC_URL, true, _ItemType);
            request.AddParam("type", _Type);

            return request;
        }

        /// <summary>
        /// Leaves Url null, NewFormat false and ItemType at its default. An empty array sends
        /// LoadPageItems down the HTTP branch with that null Url.
        /// </summary>
        public static ItemRequestDesc WithoutRequestDesc(string[] _ItemsToRequest)
        {
            return new ItemRequestDesc(_ItemsToRequest);
        }

        private ItemRequestDesc(string _Url, bool _NewFormat, StoreItem.ItemType _ItemType)
        {
            ItemType = _ItemType;
            NewFormat = _NewFormat;
            Url = _Url;

            GetParams = new Dictionary<string, string>();
            // Old format sends type=json, so an old-format descriptor cannot also take a "type"
            // key through AddParam.
            if (!_NewFormat)
            {
                GetParams.Add("type", "json");
            }
            else
            {
                GetParams.Add("format", "json");
            }
        }

        private ItemRequestDesc(string[] _Items)
        {
            ItemsToRequest = _Items;
            GetParams = new Dictionary<string, string>();
        }

        /// <summary>
        /// Dictionary.Add throws on a key already present.
        /// </summary>
        public void AddParam(string _Key, string _Value)
        {
            GetParams.Add(_Key, _Value);
        }
    }

    public class StoreTier : StoreItem
    {
        public string ItemID { get; set; }
        public string ItemURL { get; set; }
        public string Image { get; private set; }
        public int BonusCur { get; set; }
        public int BonusMax { get; private set; }
        public double Cost { get; private set; }
        public Product Product { get; set; }

        public Color BackgroundColor { get; private set; }
        public string BuyButtonTitle { get; private set; }
        public string CustomItemDesc { get; private set; }
        public bool BuyForCoins { get; private set; }
        public bool HaveBuyButton { get; private set; }
        public bool HaveDesc { get; private set; }
        public Rect? BuyButtonRect { get; private set; }
        public int? WaresID { get; private set; }

        public string PlayphoneID { get; private set; }

        public StoreTier(string _Icon, string _Image, string _Title, string _Price, string _ItemID, StoreItem.ItemType _Type, string _ItemURL,
                         int _BonusCur, int _BonusMax, long _Amount, double _Cost, bool _HaveBuyButton, string _BuyButtonTitle, bool _HaveDesc,
                         string _CustomItemDesc, bool _BuyForCoins, int? _WaresID ,string _PlayphoneID, StoreItem.BadgeType _BadgeTypeID, double _SaleLeftTime, Rect? _BuyButtonRect, Color _BackgroundColor)
                         : base(_Icon, _Title, _Price, _ItemID, _Amount, _BadgeTypeID, _Type, _SaleLeftTime)
        {
            Image = _Image;
            ItemID = _ItemID;
            ItemURL = _ItemURL;

            BonusCur = _BonusCur;
            BonusMax = _BonusMax;
            Cost = _Cost;
            HaveBuyButton = _HaveBuyButton;
            BuyButtonTitle = _BuyButtonTitle;
            HaveDesc = _HaveDesc;
            CustomItemDesc = _CustomItemDesc;
            BuyForCoins = _BuyForCoins;
            WaresID = _WaresID;

            PlayphoneID = _PlayphoneID;

            BuyButtonRect = _BuyButtonRect;

            BackgroundColor = _BackgroundColor;
        }

        /// <summary>
        /// BonusCur times Amount, computed as long; BonusCur 3 with Amount 1000 gives 3000.
        /// </summary>
        public long BonusSize
        {
            get
            {
                return BonusCur * Amount;
            }
        }

        /// <summary>
        /// Caps BonusCur at BonusMax, so 5 with a max of 3 gives 3; there is no lower bound, so
        /// negative values pass through.
        /// </summary>
        public int Level
        {
            get
            {
                int level = BonusCur;
                if (level > BonusMax)
                {
                    level = BonusMax;
                }

                return level;
            }
        }
    }

    /// <summary>
    /// A null item is ignored. A coin item without enough coins returns before the overlay opens.
    /// After that the overlay is closed by the coin callbacks, by ProductPurchaseSuccess or
    /// ProductPurchaseFailed, or by the final URL branch once the URI is built.
    /// </summary>
    public void Purchase(StoreTier _Item, PlayerInfo _Giftee = null)
    {
        if (_Item == null)
        {
            return;
        }

        bool enoughCoins = true;
        if (_Item.BuyForCoins)
        {
            enoughCoins = GameManager.instance.IsEnoughCoins(_Item.Cost, null, "NOT_ENOUGH_COINS_TITLE", null);
        }

        if (!enoughCoins)
        {
            return;
        }

        UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));

        Print.Log("PurchaseProduct");
        // Real-money tier with a store ID; coin items and tiers without an ID take the later
        // branches.
        if (!_Item.BuyForCoins && !string.IsNullOrEmpty(_Item.ItemID))
        {
            bool tryToUseBrowser = false;
            if (IsStoreInstalled)
            {
                if (IsSupported.HasValue && IsSupported.Value)
                {
                    // Stored before DoPurchase because the subclass reads them from these fields
                    // instead of taking parameters.
                    m_Giftee = _Giftee;
                    m_Item = _Item;

                    MetricsManager.instance.Send(MetricsEventType.BUY_ACTION, new Dictionary<string, string>
                    {
                        { "tier_id", m_Item.ItemID },
                        { "chips_balance", Account.instance.Info.Amount.ToString() },
                        { "gold_balance", Account.instance.Info.Gold.ToString() }
                    });

                    DoPurchase();
                }
                else if (StoreErrorHandler == ErrorHandler.Browser)
                {
                    tryToUseBrowser = true;
                }
            }
            else
            {
                tryToUseBrowser = true;
            }

            if (tryToUseBrowser)
            {
                if (!string.IsNullOrEmpty(AppConfig.STORE_HOST))
                {
                    // Success is reported as soon as the page opens; no payment result is awaited
                    // on this path.
                    UrlProcessor.Open(AppConfig.DEFAULT_HTTP_SCHEME + AppConfig.STORE_HOST + _Item.ItemURL);
                    ProductPurchaseSuccess(_Item.ItemID);
                }
                else
                {
                    ProductPurchaseFailed(_Item.ItemID);
                }
            }
        }
        else if (_Item.BuyForCoins)
        {
            // Three callbacks: success shows the bought dialog, error shows an error dialog and
            // logs the key, and the third only closes the overlay.
            GameClient.instance.Send(new BuyItem(_Item.ItemID,
                () =>
                {
                    UIProcessing.DestroyInstance();

                    UIDialogText.Instantiate(
                        UIDialogModal.DEFAULT_ID,
                        Language.Get("STORE_BOUGHT_DIALOG_TITLE"),
                        string.Empty,
                        true,
                        UIDialog.BehaviourType.HideIfHidden);
                },
                (string _Error) =>
                {
                    UIProcessing.DestroyInstance();

                    UIDialogText.Instantiate(
                        UIDialogModal.DEFAULT_ID,
                        Language.Get("ERROR"),
                        Language.Get("ERROR_PACKET_BUY_ITEM"),
                        _CanClose: true);

                    StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_ITEM");
                },
                () =>
                {
                    UIProcessing.DestroyInstance();
                }));
        }
        else
        {
            Uri uri = null;

            // Resolves ItemURL against base.D, where D is AUTOMATION_DOMAIN_NAME; "/x" gives the
            // scheme plus "base.D/x", while an absolute ItemURL replaces the base. If the two
            // cannot be combined, nothing is opened.
            if (Uri.TryCreate(new Uri(string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}", AppConfig.AUTOMATION_DOMAIN_NAME)), _Item.ItemURL, out uri))
            {
                UIProcessing.DestroyInstance();
                UrlProcessor.Open(uri.ToString());
            }
        }
    }

    protected abstract void DoPurchase();

    public abstract ItemRequestDesc LotteryItemsRequest { get; }
    public abstract ItemRequestDesc CoinsItemsRequest { get; }
    public abstract ItemRequestDesc ChipsItemsRequest { get; }

    public abstract string PaymentPlatform { get; }

    /// <summary>
    /// Called by subclasses to end a purchase; closes the overlay before raising the event so
    /// handlers may open their own UI.
    /// </summary>
    protected void ProductPurchaseFailed(string _ProductID)
    {
        UIProcessing.DestroyInstance();

        EventSink.InvokePurchaseFailed(new PurchaseEventArgs(_ProductID));
    }

    /// <summary>
    /// Marks the account as having purchases on the first success only; a missing Account instance
    /// skips that step but still raises the event.
    /// </summary>
    protected void ProductPurchaseSuccess(string _ProductID)
    {
        UIProcessing.DestroyInstance();

        if (Account.instance != null)
        {
            if (!Account.instance.HasPurchases)
            {
                Account.instance.HasPurchases = true;
            }
        }

        EventSink.InvokePurchaseSuccess(new PurchaseEventArgs(_ProductID));
    }

    /// <summary>
    /// Returns _Default for a missing key, since the non-generic IDictionary indexer yields null,
    /// and for unparseable text; "12.5" gives 12.5 using invariant culture. _Obj itself must not be
    /// null.
    /// </summary>
    private float GetFloat(IDictionary _Obj, string _Key, float _Default)
    {
        float value = 0.0f;

        object obj = _Obj[_Key];
        if (obj != null && float.TryParse(obj.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }

        return _Default;
    }

    /// <summary>
    /// A null list yields an empty list; entries that are not string-keyed dictionaries or have no
    /// itemName are skipped. Numeric fields are read as strings, so a JSON number there becomes an
    /// empty string and the field stays 0.
    /// </summary>
    private List<StoreTier> ParseStoreTiers(IList _Items, bool _NewFormat, StoreItem.ItemType _ItemType)
    {
        List<StoreTier> items = new List<StoreTier>();

        if (_Items == null)
        {
            Print.Log("Unable to parse store items.");
            return items;
        }

        foreach (object rawItem in _Items)
        {
            Dictionary<string, object> item = rawItem as Dictionary<string, object>;

            if (item == null)
            {
                Print.LogError("Cant parse item");
                continue;
            }

            string itemName = string.Empty;
            if (item.ContainsKey("itemName"))
            {
                itemName = item["itemName"] as string ?? string.Empty;
            }

            if (string.IsNullOrEmpty(itemName))
            {
                Print.LogError("Cant parse item");
                continue;
            }

            string iconName = string.Empty;
            string imageName = string.Empty;
            int maxBonusMultiplier = 0;
            int bonusMultiplier = 0;
            long itemAmount = 0;
            double itemCost = 0.0;
            string itemCostStr = string.Empty;
            string itemID = string.Empty;
            string itemUrl = string.Empty;
            string buttonTitle = string.Empty;
            bool haveButton = true;
            string customTitle = string.Empty;
            bool customHaveTitle = true;
            int? waresID = null;
            int priceInCoins = 0;
            double saleleftTime = 0;

            int badgeTypeID = 0;

            string playphoneID = null;

            if (item.ContainsKey("pic_url"))
            {
                imageName = item["pic_url"] as string ?? string.Empty;
            }

            if (item.ContainsKey("maxMultiplier"))
            {
                int.TryParse(item["maxMultiplier"] as string ?? string.Empty, out maxBonusMultiplier);
            }

            if (item.ContainsKey("bonusMultiplier"))
            {
                int.TryParse(item["bonusMultiplier"] as string ?? string.Empty, out bonusMultiplier);
            }

            // Parsed as a double and truncated, so "1500.7" gives 1500.
            if (item.ContainsKey("itemAmount"))
            {
                string str = item["itemAmount"] as string ?? string.Empty;

                double tmp = 0;
                if (Double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out tmp))
                {
                    itemAmount = (long)tmp;
                }
            }

            // Old format reads itemCost, appstoreId, itemURL as the item URL and iconURL as the
            // icon; new format reads itemPrice and itemId and uses itemURL as the icon, leaving
            // the item URL empty.
            if (!_NewFormat)
            {
                if (item.ContainsKey("itemCost"))
                {
                    itemCostStr = item["itemCost"] as string ?? string.Empty;
                    Double.TryParse(itemCostStr, NumberStyles.Any, CultureInfo.InvariantCulture, out itemCost);
                }

                if (item.ContainsKey("appstoreId"))
                {
                    itemID = item["appstoreId"] as string ?? string.Empty;
                }

                if (item.ContainsKey("itemURL"))
                {
                    itemUrl = item["itemURL"] as string ?? string.Empty;
                }

                if (item.ContainsKey("iconURL"))
                {
                    iconName = item["iconURL"] as string ?? string.Empty;
                }
            }
            else
            {
                if (item.ContainsKey("itemPrice"))
                {
                    itemCostStr = item["itemPrice"] as string ?? string.Empty;
                    Double.TryParse(itemCostStr, NumberStyles.Any, CultureInfo.InvariantCulture, out itemCost);
                }

                if (item.ContainsKey("itemId"))
                {
                    itemID = item["itemId"] as string ?? string.Empty;
                }

                if (item.ContainsKey("itemURL"))
                {
                    iconName = item["itemURL"] as string ?? string.Empty;
                }
            }

            // Only an explicit empty string hides the button; a missing key or a non-string value
            // keeps haveButton true, and the non-string case leaves the title null.
            if (item.ContainsKey("buyButtonTitle"))
            {
                buttonTitle = item["buyButtonTitle"] as string;
                if (buttonTitle == string.Empty)
                {
                    haveButton = false;
                }
            }

            // Same rule for the description: an empty string clears HaveDesc.
            if (item.ContainsKey("customItemTitle"))
            {
                customTitle = item["customItemTitle"] as string;
                if (customTitle == string.Empty)
                {
                    customHaveTitle = false;
                }
            }

            if (item.ContainsKey("priceInCoins"))
            {
                int.TryParse(item["priceInCoins"] as string ?? string.Empty, out priceInCoins);
            }

            if (item.ContainsKey("waresid"))
            {
                // Unlike the other numbers this one must be a JSON number; a string value throws
                // InvalidCastException, which fails the whole list in LoadPageItems.
                waresID = (int)(double)item["waresid"];
            }

            if (item.ContainsKey("playphoneID"))
            {
                playphoneID = item["playphoneID"] as string;
            }

            if (item.ContainsKey("badgeTypeId"))
            {
                int.TryParse(item["badgeTypeId"] as string ?? string.Empty, out badgeTypeID);
            }

            if (item.ContainsKey("saleLeftTime"))
            {
                double.TryParse(item["saleLeftTime"] as string ?? string.Empty, out saleleftTime);
            }

            // Display price: with priceInCoins 1 the localized coin format wraps the value;
            // otherwise "4.99" becomes "$4.99" and text already holding "$" is kept.
            if (!string.IsNullOrEmpty(itemCostStr))
            {
                if (priceInCoins == 1)
                {
                    itemCostStr = Utility.StringFormat(Language.Get("STORE_COINS_PRICE"), itemCostStr);
                }
                else if (!itemCostStr.Contains("$"))
                {
                    itemCostStr = string.Format("${0}", itemCostStr);
                }
            }

            Rect? rectBuyButton = null;
            if (item.ContainsKey("buyButtonRect"))
            {
                IDictionary buyButtonRectObj = item["buyButtonRect"] as IDictionary;
                // Any corner or size field that is missing or unparseable becomes 0.
                rectBuyButton = new Rect(GetFloat(buyButtonRectObj, "left", 0), GetFloat(buyButtonRectObj, "top", 0), GetFloat(buyButtonRectObj, "width", 0), GetFloat(buyButtonRectObj, "height", 0));
            }

            Color color = Color.clear;
            if (item.ContainsKey("pic_color"))
            {
                // A non-string colour value falls back to a fixed default string.
                color = Utility.Str2Color(item["pic_color"] as string ?? "#00000000");
            }

            // BuyForCoins is true only when priceInCoins is exactly 1; badgeTypeID is cast to
            // BadgeType without a range check.
            items.Add(new StoreTier(iconName, imageName, itemName, itemCostStr, itemID, _ItemType, itemUrl, bonusMultiplier, maxBonusMultiplier, itemAmount, itemCost, haveButton, buttonTitle, customHaveTitle, customTitle, priceInCoins == 1, waresID, playphoneID, (StoreItem.BadgeType)badgeTypeID, saleleftTime, rectBuyButton, color));
        }

        return items;
    }

    /// <summary>
    /// Applies each configured regex in order to the previous result, so later rules see earlier
    /// output: rules a→b then b→c turn "a" into "c".
    /// </summary>
    protected string ReplaceProductID(string _ProductId)
    {
        string resultProduct = _ProductId;

        foreach (Project.Replacement repl in AppConfig.REPLACE_PRODUCT_ID)
        {
            resultProduct = Regex.Replace(resultProduct, repl.Match, repl.Replace);
        }

        return resultProduct;
    }
}
