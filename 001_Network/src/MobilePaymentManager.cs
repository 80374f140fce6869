using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

#if UNITY_ANDROID || UNITY_EDITOR
using Prime31;

/// <summary>
/// A base implementation for platforms, who want to use Android IABHelper and derived classes.
/// </summary>
public abstract class MobilePaymentManager : PaymentManager
{
    /// <summary>
    /// Sharable code for Android, iOS and Editor store item validation.
    /// </summary>
    /// <param name="_ItemsList"> Items from native store. </param>
    /// <param name="_Success"> Action to invoke after succeeded validation. </param>
    protected override void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed)
    {
        List<string> items = new List<string>();
        foreach (var item in _ItemsList)
        {
            if (!item.BuyForCoins && !string.IsNullOrEmpty(item.ItemID))
            {
                items.Add(ReplaceProductID(item.ItemID));
            }
        }

        MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY, new Dictionary<string, string>() { { "product_ids", items.toJson() } });

        if (items.Any())
        {
            Print.Log("Request items from store: " + String.Join(",", items.ToArray()));

            Payment.requestProducts(items.ToArray(), (Product[] products) =>
            {
                // Retrieve Prices from Products listing for active tiers  (where BuyForCoins is False)
                // const New List to store Verified Active Tiers
                // For each Product in Products Listing, if a tier exists with ItemID = Product.ID
                // Replace tier Price with product.LocalizedPrice
                // Add Item to Verified Active Tier List

                List<StoreTier> prices = UpdateStoreItems(products, _ItemsList);

                if (prices.Count != 0)
                {
                    MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFIED, new Dictionary<string, string>() { { "count", prices.Count.ToString() } });
                    if (_Success != null)
                        _Success(prices);
                }
                else
                {
                    MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY_ERROR, new Dictionary<string, string>() { { "text", "ERROR_ITEMS_NOT_FOUND" } });
                    if (_Failed != null)
                        _Failed(Language.Get("ERROR_ITEMS_NOT_FOUND"));
                }
            }, 
            /*Failed*/(string error) =>
            {
                MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY_ERROR, new Dictionary<string, string>() { { "text", "ERROR_ITEMS_NOT_FOUND" } });
                if (_Failed != null)
                    _Failed(error);
            });
        }
        else if(_Success != null)
            _Success(_ItemsList);
    }


    List<StoreTier> UpdateStoreItems(Product[] _Products, List<StoreTier> _Items)
    {
        // Retrieve Prices from Products listing for active tiers  (where BuyForCoins is False)
        // const New List to store Verified Active Tiers
        // For each Product in Products Listing, if a tier exists with ItemID = Product.ID
        // Replace tier Price with product.LocalizedPrice
        // Add Item to Verified Active Tier List
        List<StoreTier> result = new List<StoreTier> ();
        foreach (var tier in _Items) 
        {
            if (tier.BuyForCoins || String.IsNullOrEmpty(tier.ItemID))
            {
                result.Add(tier);
                continue;
            }

            if (_Products != null)
            {
                Product product = GetProduct(_Products, ReplaceProductID(tier.ItemID));
                if (product != null)
                {
                    StoreTier item = tier;
                    item.Price = product.LocalizedPrice;
                    item.ItemID = product.ID;
                    item.Product = product;
                    result.Add (item);
                }
            }
        }
        return result;
    } 

    Product GetProduct(Product[] _Products, string _ID)
    {
        if (_Products != null)
        {
            foreach(var product in _Products)
            {
                if (product.ID == _ID)
                {
                    return product;
                }
            }
        }
        return null;
    }
}
#endif
