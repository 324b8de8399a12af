// Stand-in for the device's billing library (Google Play billing) under the game's own
// AndroidStoreAdapter. It holds the products of the developer console and lists them with their
// prices, but no payment is ever made here: every purchase answers UNPAID and nothing is owned.
// Only the tests may switch it to paid (SetPaidForTests, visible to the test assembly alone).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace Billing
{
    public enum BillingResponse { OK, SERVICE_DISCONNECTED, SERVICE_UNAVAILABLE, USER_CANCELED, ITEM_UNAVAILABLE, ITEM_ALREADY_OWNED, UNPAID, DEVELOPER_ERROR }

    public class ProductDetails
    {
        public string ProductId, Title, Description, FormattedPrice, PriceCurrencyCode;
        public long PriceAmountMicros;
    }

    public class Purchase
    {
        public string ProductId, OrderId;
        public long PurchaseTime;
    }

    public static class BillingClient
    {
        // The in-app products of the console: id, title, description, price in euro.
        static readonly (string id, string title, string description, decimal price)[] catalogue =
        {
            ("1010_removeads", "Remove Ads", "Removes ads", 1.99m),
            ("1010_theme_autumn", "Autumn", "Theme Autumn", 2.99m),
            ("1010_theme_black", "Black", "Theme Black", 0.99m),
            ("1010_theme_garrage", "Garrage", "Theme Garrage", 2.99m),
            ("1010_theme_ice", "Ice", "Theme Ice", 2.99m),
            ("1010_theme_purple", "Purple", "Theme Purple", 0.99m),
            ("1010_theme_summer", "Summer", "Theme Summer", 2.99m),
            ("1010_theme_autumn_b", "Autumn", "Theme Autumn", 3.99m),
            ("1010_theme_black_b", "Black", "Theme Black", 1.99m),
            ("1010_theme_garrage_b", "Garrage", "Theme Garrage", 3.99m),
            ("1010_theme_ice_b", "Ice", "Theme Ice", 3.99m),
            ("1010_theme_purple_b", "Purple", "Theme Purple", 1.99m),
            ("1010_theme_summer_b", "Summer", "Theme Summer", 3.99m),
        };

        static readonly List<Purchase> owned = new List<Purchase>();
        static bool paid;
        static int orders;

        public static bool IsReady { get; private set; }

        // The engine starting over is a fresh device: not connected, unpaid, nothing owned.
        static BillingClient()
        {
            StandIns.Engine.Resetting += () => { IsReady = false; SetPaidForTests(false); };
        }

        /// <summary>Switches payments on or off; for the tests only.</summary>
        internal static void SetPaidForTests(bool isPaid)
        {
            paid = isPaid;
            if (!isPaid) owned.Clear();
        }

        public static void StartConnection(string publicKey, Action<BillingResponse> onSetupFinished)
        {
            IsReady = !string.IsNullOrEmpty(publicKey);
            onSetupFinished(IsReady ? BillingResponse.OK : BillingResponse.DEVELOPER_ERROR);
        }

        public static void EndConnection()
        {
            IsReady = false;
        }

        public static void QueryProductDetails(IEnumerable<string> productIds, Action<BillingResponse, List<ProductDetails>> onResult)
        {
            var found = new List<ProductDetails>();
            if (!IsReady)
            {
                onResult(BillingResponse.SERVICE_DISCONNECTED, found);
                return;
            }
            // The products come from the store's servers: none without a network.
            if (!StandIns.Device.Online)
            {
                onResult(BillingResponse.SERVICE_UNAVAILABLE, found);
                return;
            }
            var wanted = new HashSet<string>(productIds);
            foreach (var p in catalogue)
            {
                if (!wanted.Contains(p.id)) continue;
                found.Add(new ProductDetails
                {
                    ProductId = p.id, Title = p.title, Description = p.description,
                    FormattedPrice = "€" + p.price.ToString("0.00", CultureInfo.InvariantCulture),
                    PriceCurrencyCode = "EUR", PriceAmountMicros = (long)(p.price * 1000000m)
                });
            }
            onResult(BillingResponse.OK, found);
        }

        /// <summary>The purchase screen: without a payment the purchase ends UNPAID.</summary>
        public static void LaunchPurchaseFlow(string productId, Action<BillingResponse, Purchase> onResult)
        {
            if (!IsReady) { onResult(BillingResponse.SERVICE_DISCONNECTED, null); return; }
            if (!StandIns.Device.Online) { onResult(BillingResponse.SERVICE_UNAVAILABLE, null); return; }
            if (Array.FindIndex(catalogue, p => p.id == productId) < 0) { onResult(BillingResponse.ITEM_UNAVAILABLE, null); return; }
            if (owned.Exists(p => p.ProductId == productId)) { onResult(BillingResponse.ITEM_ALREADY_OWNED, null); return; }
            if (!paid) { onResult(BillingResponse.UNPAID, null); return; }

            var purchase = new Purchase
            {
                ProductId = productId,
                OrderId = "GPA.STANDIN-" + (++orders).ToString("D4"),
                PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            owned.Add(purchase);
            onResult(BillingResponse.OK, purchase);
        }

        /// <summary>The products the user owns (none unless a paid purchase was made).</summary>
        public static void QueryPurchases(Action<BillingResponse, List<Purchase>> onResult)
        {
            onResult(IsReady ? BillingResponse.OK : BillingResponse.SERVICE_DISCONNECTED, IsReady ? new List<Purchase>(owned) : new List<Purchase>());
        }
    }
}
