/*
 * Holds the store's static catalogue and the hooks that run after a purchase. StoreItems maps
 * every product id, including the _b price-test copies, to a StoreItemType, and ModifiedStoreItems
 * narrows it to one price group using the ThemePriceVariant game config value. After a purchase,
 * ItemFunction grants the item through the settings or theme service. ItemAnalyticsFunction then
 * reports it through TrackRevenue, which takes the fixed price from GetPrice and the receipt from
 * the purchase dictionary. All lasting state lives in services reached through ServiceLocator and
 * in the persistent DB; the class keeps only its tables.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Settings;
using Assets.Scripts.Framework.Services.Theme;
using Assets.Scripts.Common.Analytics;
using UnityEngine;
using Parse;
using Assets.Scripts.Game.Component.Block;

namespace Assets.Scripts.Framework.Services.Store
{
    internal static class StoreConfig
    {
        #region Keys

        public static string GOOGLE_STOREKEY = "GOOGLE_PLAY_LICENSE_KEY_PLACEHOLDER";
        public const string REMOVED_ADS_KEY = "removed_ads_key";
        /// <summary>
        /// DB flag that stays false until the first tracked purchase sets it. Only
        /// CheckAndFireFirstPurchase reads and writes it.
        /// </summary>
        private const string IS_FIRST_PURCHASE_KEY = "purchase_is_first_purchase";

        #endregion

        #region Store Items Setup

        /// <summary>
        /// Both price groups map onto the same item type, so a control id and its _b id grant the
        /// same theme and report the same price. An id listed in ABTestControlItems or ABTestItems
        /// only affects ModifiedStoreItems if it is also a key here.
        /// </summary>
        public static readonly Dictionary<string, StoreItemType> StoreItems = new Dictionary<string, StoreItemType>
        {
            { "1010_removeads", StoreItemType.REMOVE_ADS },
            { "1010_theme_autumn", StoreItemType.THEME_AUTUMN },
            { "1010_theme_black", StoreItemType.THEME_BLACK },
            { "1010_theme_garrage", StoreItemType.THEME_GARRAGE },
            { "1010_theme_ice", StoreItemType.THEME_ICE },
            { "1010_theme_purple", StoreItemType.THEME_PURPLE },
            { "1010_theme_summer", StoreItemType.THEME_SUMMER },
            { "1010_theme_autumn_b", StoreItemType.THEME_AUTUMN },
            { "1010_theme_black_b", StoreItemType.THEME_BLACK },
            { "1010_theme_garrage_b", StoreItemType.THEME_GARRAGE },
            { "1010_theme_ice_b", StoreItemType.THEME_ICE },
            { "1010_theme_purple_b", StoreItemType.THEME_PURPLE },
            { "1010_theme_summer_b", StoreItemType.THEME_SUMMER },
        };

        /// <summary>
        /// Control group ids, which ModifiedStoreItems removes whenever ThemePriceVariant is
        /// anything other than VARIANT_A.
        /// </summary>
        public static readonly string[] ABTestControlItems =
        {
            "1010_theme_autumn",
            "1010_theme_black",
            "1010_theme_garrage",
            "1010_theme_ice",
            "1010_theme_purple",
            "1010_theme_summer",
        };

        /// <summary>
        /// Test group ids, which ModifiedStoreItems removes when ThemePriceVariant equals
        /// VARIANT_A.
        /// </summary>
        public static readonly string[] ABTestItems =
        {
            "1010_theme_autumn_b",
            "1010_theme_black_b",
            "1010_theme_garrage_b",
            "1010_theme_ice_b",
            "1010_theme_purple_b",
            "1010_theme_summer_b",
        };

        /// <summary>
        /// Each grant function unlocks its item and returns whether it was already unlocked before
        /// the call. Calling one twice only writes the same value again, and the second call
        /// returns true.
        /// </summary>
        public static readonly Dictionary<StoreItemType, Func<bool>> ItemFunction = new Dictionary<StoreItemType, Func<bool>>
        {
            {
                StoreItemType.REMOVE_ADS, () =>
                {
                    // Ads already removed means ADS_ENABLED is false, so the negation gives true
                    // for a repeat grant.
                    var initialValue = !ServiceLocator.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
                    ServiceLocator.GetSettings().SetSetting(SettingsType.ADS_ENABLED, false);
                    return initialValue;
                }
            },
            // Themes
            {
                StoreItemType.THEME_AUTUMN, () =>
                {
                    // Availability is read before it is written; swapping these two lines would
                    // make every theme report as already owned.
                    var initialValue = ServiceLocator.GetThemeService().IsThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.AUTUMN);
                    ServiceLocator.GetThemeService().SetThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.AUTUMN, true);
                    return initialValue;
                }
            },
            {
                StoreItemType.THEME_BLACK, () =>
                {
                    var initialValue = ServiceLocator.GetThemeService().IsThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.BLACK);
                    ServiceLocator.GetThemeService().SetThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.BLACK, true);
                    return initialValue;
                }
            },
            {
                StoreItemType.THEME_GARRAGE, () =>
                {
                    var initialValue = ServiceLocator.GetThemeService().IsThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.GARRAGE);
                    ServiceLocator.GetThemeService().SetThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.GARRAGE, true);
                    return initialValue;
                }
            },
            {
                StoreItemType.THEME_ICE, () =>
                {
                    var initialValue = ServiceLocator.GetThemeService().IsThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.ICE);
                    ServiceLocator.GetThemeService().SetThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.ICE, true);
                    return initialValue;
                }
            },
            {
                StoreItemType.THEME_PURPLE, () =>
                {
                    var initialValue = ServiceLocator.GetThemeService().IsThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.PURPLE);
                    ServiceLocator.GetThemeService().SetThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.PURPLE, true);
                    return initialValue;
                }
            },
            {
            StoreItemType.THEME_SUMMER, () =>
                {
                    var initialValue = ServiceLocator.GetThemeService().IsThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.SUMMER);
                    ServiceLocator.GetThemeService().SetThemeAvailable(Assets.Scripts.Framework.Services.Theme.Theme.SUMMER, true);
                    return initialValue;
                }
            },
        };

        /// <summary>
        /// These actions are keyed by type, so a purchase from either price group reports the
        /// control product id as its item name.
        /// </summary>
        public static readonly Dictionary<StoreItemType, Action<Dictionary<string, string>>> ItemAnalyticsFunction = new Dictionary<StoreItemType, Action<Dictionary<string, string>>>
        {
            {
                StoreItemType.REMOVE_ADS, purchase =>
                {
                    TrackRevenue("1010_removeads", StoreItemType.REMOVE_ADS, 1, purchase);
                }
            },
            {
                StoreItemType.THEME_AUTUMN, purchase =>
                {
                    TrackRevenue("1010_theme_autumn", StoreItemType.THEME_AUTUMN, 1, purchase);
                }
            },
            {
                StoreItemType.THEME_BLACK, purchase =>
                {
                    TrackRevenue("1010_theme_black", StoreItemType.THEME_BLACK, 1, purchase);
                }
            },
            {
                StoreItemType.THEME_GARRAGE, purchase =>
                {
                    TrackRevenue("1010_theme_garrage", StoreItemType.THEME_GARRAGE, 1, purchase);
                }
            },
            {
                StoreItemType.THEME_ICE, purchase =>
                {
                    TrackRevenue("1010_theme_ice", StoreItemType.THEME_ICE, 1, purchase);
                }
            },
            {
                StoreItemType.THEME_PURPLE, purchase =>
                {
                    TrackRevenue("1010_theme_purple", StoreItemType.THEME_PURPLE, 1, purchase);
                }
            },
            {
                StoreItemType.THEME_SUMMER, purchase =>
                {
                    TrackRevenue("1010_theme_summer", StoreItemType.THEME_SUMMER, 1, purchase);
                }
            },
        };

        /// <summary>
        /// Builds a new copy on each read, so callers can change the result without touching
        /// StoreItems. Example: with ThemePriceVariant equal to VARIANT_A, the six _b ids are
        /// removed, leaving 1010_removeads plus the six control themes (7 of 13 entries). Any other
        /// value leaves 1010_removeads plus the six _b ids.
        /// </summary>
        public static Dictionary<string, StoreItemType> ModifiedStoreItems
        {
            get
            {
                var storeItems = new Dictionary<string, StoreItemType>(StoreItems);
                string[] excludedItems;
                if (ServiceLocator.GetGameConfig().GetInt("ThemePriceVariant") == (int)TestVariant.VARIANT_A)
                {
                    excludedItems = ABTestItems;
                }
                else
                {
                    excludedItems = ABTestControlItems;
                }

                for (var i = 0; i < excludedItems.Length; i++)
                {
                    var item = excludedItems[i];
                    // Dictionary.Remove returns false instead of throwing when the key is missing,
                    // so an id absent from StoreItems is simply skipped.
                    storeItems.Remove(item);
                }
                
                return storeItems;
            }
        }
        #endregion

        #region Analytics

        /// <summary>
        /// Sends the purchase to two places. The game's analytics service gets the revenue in cents
        /// and an iap event, then AppLovin gets the price, a fixed EUR currency and the store
        /// receipt.
        /// </summary>
        private static void TrackRevenue(string itemName, StoreItemType itemType, int amt, Dictionary<string, string> purchase)
        {
            // GetPrice gives 2.99 for ICE, and 2.99 times 100 lands close to 299 in float
            // arithmetic. Mathf.Round before the int cast makes the result exactly 299, whichever
            // side of 299 the float falls on.
            var value = (int)Mathf.Round(GetPrice(itemType) * 100);
            ServiceLocator.GetAnalytics().TrackRevenue(value);
            // isFirst is computed while this dictionary is built. CheckAndFireFirstPurchase sets
            // its flag as it runs, so only the first purchase ever tracked on this DB reports 1
            // and every later one reports 0.
            ServiceLocator.GetAnalytics().TrackEvent(
                "iap", 
                new Dictionary<string, string>
                {
                    {"type", "purchase"},
                    {"value", value.ToString()},
                    {"item", itemName},
                    {"isFirst", CheckAndFireFirstPurchase() ? "1" : "0"}
                }
            );
            var data = new Dictionary<string, string>();
            data.Add("amount", GetPrice(itemType).ToString());
            data.Add("currency", "EUR");
            // The purchase dictionary must hold the originalJson and signature keys. The
            // Dictionary indexer throws KeyNotFoundException for a missing key, which ends the
            // method after the two analytics calls above have already been sent.
            data.Add("receipt_data", purchase["originalJson"]);
            data.Add("receipt_data_signature", purchase["signature"]);
            AppLovin.TrackEvent("iap", data);
        }

        /// <summary>
        /// Returns true once per DB. The first call finds the flag unset, sets it and returns true;
        /// every later call returns false.
        /// </summary>
        private static bool CheckAndFireFirstPurchase()
        {
            if (!ServiceLocator.GetDB().GetBool(IS_FIRST_PURCHASE_KEY, false))
            {
                ServiceLocator.GetDB().SetBool(IS_FIRST_PURCHASE_KEY, true, true);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Prices are fixed per item type, so both price groups report the same amount. An unlisted
        /// type gives 0, which TrackRevenue sends as 0 cents.
        /// </summary>
        private static float GetPrice(StoreItemType itemType)
        {
            switch (itemType)
            {
                case StoreItemType.REMOVE_ADS:
                    return 1.99f;
                case StoreItemType.THEME_AUTUMN:
                    return 2.99f;
                case StoreItemType.THEME_BLACK:
                    return 0.99f;
                case StoreItemType.THEME_GARRAGE:
                    return 2.99f;
                case StoreItemType.THEME_ICE:
                    return 2.99f;
                case StoreItemType.THEME_PURPLE:
                    return 0.99f;
                case StoreItemType.THEME_SUMMER:
                    return 2.99f;
                default:
                    return 0f;
            }
        }


    }
}
