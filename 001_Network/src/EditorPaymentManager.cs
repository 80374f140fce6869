using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Editor in-app purchase manager which is also used as a base for other platform stores.
/// </summary>
public class EditorPaymentManager : PaymentManager
{
    /// <summary>
    /// Information parsed from currency code.
    /// </summary>
    public class CurrencyInfo
    {
        /// <summary>
        /// Stores pretty format and decimal/grouping separators for current currency.
        /// </summary>
        public class Iso4217Node
        {
            /// <summary>
            /// Floating point number format. 
            /// Should be used for floating numbers in ToString() call.
            /// </summary>
            public NumberFormatInfo NumericFormat { get; set; }

            /// <summary>
            /// Intagral number format.
            /// Should be used for floating numbers in ToString() call.
            /// </summary>
            public string NumberFormat { get; set; }

            /// <summary>
            /// Pretty currency format with sinbol-placeholder {0}
            /// </summary>
            public string CurrencyFormat { get; set; }
        }

        public readonly string UserCurrency;
        public readonly double UsdExchange;
        public readonly double UsdExchangeReverse;
        public Iso4217Node IsoNode;

        //currency formatting table cache.
        private static Dictionary<string, Iso4217Node> m_CurrencyCodes;

        /// <summary>
		/// Currency initialization
		/// </summary>
        public CurrencyInfo(string _UserCurrency, double _UsdExchange, double _UsdExchangeReverse, Iso4217Node isoNode)
        {
            UserCurrency = _UserCurrency;
            UsdExchange = _UsdExchange;
            UsdExchangeReverse = _UsdExchangeReverse;
            IsoNode = isoNode;
        }

        public CurrencyInfo(string _CurrencyJSON)
        {
            Dictionary<string, object> obj = MiniJSON.Deserialize(_CurrencyJSON) as Dictionary<string, object>;
            try
            {
                UserCurrency = (string)obj["user_currency"];

                // Throwing here lands in the catch below, so an unknown code falls back to USD at
                // rate 1 instead of keeping a currency with no format.
                if (!CurrencyFormats.ContainsKey(UserCurrency))
                {
                    throw new Exception("Unsupported currency code: " + UserCurrency);
                }

                // The direct casts need JSON doubles; an integer such as 1 deserializes as a long
                // and the cast fails, which also falls back to USD.
                UsdExchange = (double)obj["usd_exchange"];
                UsdExchangeReverse = (double)obj["usd_exchange_inverse"];
            }
            catch (Exception ex)
            {
                // A null obj from bad JSON throws on the index above and takes this same fallback.
                Print.LogException(ex);
                UserCurrency = "USD";
                UsdExchange = 1;
                UsdExchangeReverse = 1;
            }

            // Checked again because the USD fallback can still be missing from the table, leaving
            // IsoNode null and using the plain format in UsdPriceToString.
            if (CurrencyFormats.ContainsKey(UserCurrency))
            {
                IsoNode = CurrencyFormats[UserCurrency];
            }
        }

        /// <summary>
        /// Lazy structure initialization.
        /// </summary>
        public static Dictionary<string, Iso4217Node> CurrencyFormats
        {
            // A failed load is cached as an empty table and is not retried, so every later
            // currency falls back to USD.
            get { return m_CurrencyCodes ?? (m_CurrencyCodes = LoadCurrencyFormats() ?? new Dictionary<string,Iso4217Node>()); }
        }

        private static Dictionary<string, Iso4217Node> LoadCurrencyFormats()
        {
            TextAsset DataFile = Resources.Load("ISO-4217") as TextAsset;
            if (DataFile == null)
            {
                Print.LogError("Couldn't read currency code configuration!");
                return null;
            }
            else
            {
                Dictionary<string, object> obj = MiniJSON.Deserialize(DataFile.text) as Dictionary<string, object>;
                if (obj == null)
                {
                    Print.LogError("Couldn't decode json: " + DataFile.text);
                    return null;
                }
                // The capacity is the top-level key count, not the number of currencies; it is
                // only a size hint.
                Dictionary<string, Iso4217Node> currencyCodes = new Dictionary<string, Iso4217Node>(obj.Count);

                string NumberFormat = (string)obj["NumberFormat"];

                var jsonCurrencies = obj["Currencies"] as List<object>;
                // A Currencies entry that is not an object makes this cast throw outside the inner
                // try, which aborts the whole load.
                foreach (Dictionary<string, object> dict in jsonCurrencies)
                {
                    try
                    {
                        string alphacode = (string)dict["AlphabeticCode"];

                        Iso4217Node iso = new Iso4217Node();
                        // Cloned because the invariant culture format is read-only; each currency
                        // gets its own separators on a copy.
                        NumberFormatInfo numberFormat = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                        numberFormat.NumberDecimalSeparator = (string)dict["DecimalSeparator"];
                        numberFormat.NumberGroupSeparator = (string)dict["GroupSeparator"];

                        iso.NumericFormat = numberFormat;
                        iso.CurrencyFormat = (string)dict["CurrencyFormat"];
                        // Every currency shares the one top-level NumberFormat string; only
                        // separators and symbol layout differ.
                        iso.NumberFormat = NumberFormat;

                        // A repeated AlphabeticCode overwrites the earlier entry; a malformed
                        // entry is logged and skipped.
                        currencyCodes[alphacode] = iso;
                    }
                    catch (Exception ex)
                    {
                        Print.LogException(ex);
                    }
                }
                return currencyCodes;
            }
        }

        /// <summary>
        /// Convert USD price to currency float.
        /// </summary>
        /// <param name="_UsdPrice"> A float price in USD.</param>
        public string UsdPriceToString(double _UsdPrice)
        {
            // Rates are stored as local units per USD, e.g. 2.5 USD times 33.0801051286 gives
            // about 82.70 RUB.
            double price = _UsdPrice * UsdExchangeReverse;
            if (IsoNode == null)
            {
                // Without a format node the default culture's separators are used.
                return price.ToString("#,##0.##");
            }

            string localized = price.ToString(IsoNode.NumberFormat, IsoNode.NumericFormat);
            // CurrencyFormat holds a {0} placeholder that receives the localized number.
            return Utility.StringFormat(IsoNode.CurrencyFormat, localized);
        }
    }

    public EditorPaymentManager() {}

    public override PaymentManager.ItemRequestDesc LotteryItemsRequest { get { return ItemRequestDesc.TypeSpecificRequest ("lottery", StoreItem.ItemType.Tickets); } }
    public override PaymentManager.ItemRequestDesc CoinsItemsRequest { get { return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.COINS_URL, StoreItem.ItemType.Coins); } }
    public override PaymentManager.ItemRequestDesc ChipsItemsRequest { get { return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.CHIPS_URL, StoreItem.ItemType.Chips); } }

    public override string PaymentPlatform { get { return "appstore"; } }

    public override bool GiftPurchaseAvaible { get { return true; } }

    public override bool IsStoreInstalled { get { return true; } }

    public override PaymentManager.ErrorHandler StoreErrorHandler { get { return ErrorHandler.Error; } }

    /// <summary>
    /// Initializes payment system. Called by Unity engine.
    /// </summary>
    public override void Initialize()
    {
        IsInitialized = true;
        IsSupported = true;
    }

    /// <summary>
    /// Uninitializes payment system.
    /// </summary>
    public override void Uninitialize()
    {
        IsInitialized = false;
        IsSupported = null;
        // IsSupported returns to null rather than false, so it reads as not yet known after
        // shutdown.
        StopAllCoroutines();
    }

    /// <summary>
    /// Completes purchases with unknown status.
    /// </summary>
    public override void CompletePreviousTransactions()
    {
    }

    // Completes purchase.
    protected override void DoPurchase()
    {
        if (m_Item != null)
        {
            // The editor completes the purchase at once, with no store round trip.
            ProductPurchaseSuccess(m_Item.ItemID);
        }
    }

    /// <summary>
    /// Validates store items. Replaces prices of items bought for real money with prices in a test currency.
    /// </summary>
    /// <param name="_ItemsList"> Store items. </param>
    /// <param name="_Success"> </param>
    /// <param name="_Failed"> </param>
    protected override void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed)
    {
        MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY, null);

        //Currency format is tested on real currency RUB.
        string jsonCurrency = "{\"user_currency\":\"RUB\",\"currency_exchange\":0.3022965,\"currency_exchange_inverse\":3.3080105129,\"usd_exchange\":0.03022965,\"usd_exchange_inverse\":33.0801051286,\"currency_offset\":100}";
        CurrencyInfo editorCurrencyFormat = new CurrencyInfo(jsonCurrency);
        
        //Fixing prices for real currency.
        foreach (var item in _ItemsList)
        {
            // Coin-priced items keep their price; only real-money items get a converted price
            // string.
            if (!item.BuyForCoins)
            {
                item.Price = editorCurrencyFormat.UsdPriceToString(item.Cost);
            }
        }

        if (_Success != null)
            _Success(_ItemsList);
    }
}
