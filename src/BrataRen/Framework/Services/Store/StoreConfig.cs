/*
 * Holds the store's static tables and analytics helpers. Product ids map to item types, and each
 * theme is sold under a base id and a _b id that resolve to the same type. ModifiedStoreItems
 * drops one of the two sets depending on the ThemePriceVariant config value. ItemFunction grants
 * an item and reports whether it was already owned. ItemAnalyticsFunction routes a store action
 * for a type into TrackRevenue, which logs the funnel event and, on success, revenue in cents plus
 * an iap event.
 */
using System;
using System.Collections.Generic;

using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Theme;

using UnityEngine;

namespace BrataRen.Framework.Services.Store
{
	internal static class StoreConfig
	{
		/// <summary>
		/// Maps thirteen ids onto seven types, so a _b id unlocks exactly what its base id unlocks.
		/// </summary>
		public static readonly Dictionary<string, StoreItemType> StoreItems = new Dictionary<string, StoreItemType>()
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
			{ "1010_theme_summer_b", StoreItemType.THEME_SUMMER }
		};

		public static readonly string[] ABTestControlItems =
		{
			"1010_theme_autumn", "1010_theme_black", "1010_theme_garrage", "1010_theme_ice", "1010_theme_purple", "1010_theme_summer"
		};

		public static readonly string[] ABTestItems =
		{
			"1010_theme_autumn_b", "1010_theme_black_b", "1010_theme_garrage_b", "1010_theme_ice_b",
			"1010_theme_purple_b", "1010_theme_summer_b"
		};

		/// <summary>
		/// Rebuilt from a copy on every read, so StoreItems itself is never changed and
		/// ThemePriceVariant is read afresh each time.
		/// </summary>
		public static Dictionary<string, StoreItemType> ModifiedStoreItems
		{
			get
			{
				var tempItems = new Dictionary<string, StoreItemType>(StoreItems);
				// Variant 0 removes the six _b ids, leaving 1010_removeads and the base themes.
				// Any other value, say 1, removes the base themes instead, leaving 1010_removeads
				// and the six _b ids. Either way seven entries remain.
				var testItems = GameServices.GetGameConfig().GetInt("ThemePriceVariant") == 0
					? ABTestItems
					: ABTestControlItems;
				foreach (var item in testItems)
				{
					tempItems.Remove(item);
				}

				return tempItems;
			}
		}

		public const string REMOVED_ADS_KEY = "removed_ads_key";

		private const string IS_FIRST_PURCHASE_KEY = "purchase_is_first_purchase";

		/// <summary>
		/// Each function both checks and grants. It records the prior state first, then unlocks,
		/// and returns that prior state, so a second call returns true. Swapping the two steps
		/// would make every call report the item as already owned.
		/// </summary>
		public static readonly Dictionary<StoreItemType, Func<bool>> ItemFunction =
			new Dictionary<StoreItemType, Func<bool>>()
			{
				{
					StoreItemType.REMOVE_ADS,
					() =>
					{
						// Ads being disabled means remove ads was already bought. The setting is
						// then forced off either way.
						var alreadyPurchased = !GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
						GameServices.GetSettings().SetSetting(SettingsType.ADS_ENABLED, false);

						return alreadyPurchased;
					}
				},
				{
					StoreItemType.THEME_AUTUMN, () =>
					{
						var alreadyPurchased = GameServices.GetThemeService().IsThemeAvailable(Theme.Theme.AUTUMN);
						GameServices.GetThemeService().SetThemeAvailable(Theme.Theme.AUTUMN, isAvailable: true);
						return alreadyPurchased;
					}
				},
				{
					StoreItemType.THEME_BLACK, () =>
					{
						var alreadyPurchased = GameServices.GetThemeService().IsThemeAvailable(Theme.Theme.BLACK);
						GameServices.GetThemeService().SetThemeAvailable(Theme.Theme.BLACK, isAvailable: true);
						return alreadyPurchased;
					}
				},
				{
					StoreItemType.THEME_GARRAGE, () =>
					{
						var alreadyPurchased = GameServices.GetThemeService().IsThemeAvailable(Theme.Theme.GARRAGE);
						GameServices.GetThemeService().SetThemeAvailable(Theme.Theme.GARRAGE, isAvailable: true);
						return alreadyPurchased;
					}
				},
				{
					StoreItemType.THEME_ICE, () =>
					{
						var alreadyPurchased = GameServices.GetThemeService().IsThemeAvailable(Theme.Theme.ICE);
						GameServices.GetThemeService().SetThemeAvailable(Theme.Theme.ICE, isAvailable: true);
						return alreadyPurchased;
					}
				},
				{
					StoreItemType.THEME_PURPLE, () =>
					{
						var alreadyPurchased = GameServices.GetThemeService().IsThemeAvailable(Theme.Theme.PURPLE);
						GameServices.GetThemeService().SetThemeAvailable(Theme.Theme.PURPLE, isAvailable: true);
						return alreadyPurchased;
					}
				},
				{
					StoreItemType.THEME_SUMMER, () =>
					{
						var alreadyPurchased = GameServices.GetThemeService().IsThemeAvailable(Theme.Theme.SUMMER);
						GameServices.GetThemeService().SetThemeAvailable(Theme.Theme.SUMMER, isAvailable: true);
						return alreadyPurchased;
					}
				},
			};

		/// <summary>
		/// Keyed by type, so a purchase under a _b id is reported exactly like its base item, with
		/// the price GetPrice gives for that type.
		/// </summary>
		public static readonly Dictionary<StoreItemType, Action<StoreAction, Dictionary<string, string>>> ItemAnalyticsFunction =
			new Dictionary<StoreItemType, Action<StoreAction, Dictionary<string, string>>>()
			{
				{
					StoreItemType.REMOVE_ADS, (storeAction, purchase) =>
					{
						TrackRevenue(storeAction, "1010_removeads", StoreItemType.REMOVE_ADS, 1,
							purchase);
					}
				},
				{
					StoreItemType.THEME_AUTUMN, (storeAction, purchase) =>
					{
						TrackRevenue(storeAction, "1010_theme_autumn", StoreItemType.THEME_AUTUMN, 1,
							purchase);
					}
				},
				{
					StoreItemType.THEME_BLACK, (storeAction, purchase) =>
					{
						TrackRevenue(storeAction, "1010_theme_black", StoreItemType.THEME_BLACK, 1,
							purchase);
					}
				},
				{
					StoreItemType.THEME_GARRAGE, (storeAction, purchase) =>
					{
						TrackRevenue(storeAction, "1010_theme_garrage", StoreItemType.THEME_GARRAGE, 1,
							purchase);
					}
				},
				{
					StoreItemType.THEME_ICE, (storeAction, purchase) =>
					{
						TrackRevenue(storeAction, "1010_theme_ice", StoreItemType.THEME_ICE, 1,
							purchase);
					}
				},
				{
					StoreItemType.THEME_PURPLE, (storeAction, purchase) =>
					{
						TrackRevenue(storeAction, "1010_theme_purple", StoreItemType.THEME_PURPLE, 1,
							purchase);
					}
				},
				{
					StoreItemType.THEME_SUMMER, (storeAction, purchase) =>
					{
						TrackRevenue(storeAction, "1010_theme_summer", StoreItemType.THEME_SUMMER, 1,
							purchase);
					}
				},
			};

		#region Analytics

		/// <summary>
		/// Success and failure share the restore_purchase event and differ only in the type value.
		/// </summary>
		public static void OnRestoreSuccess()
		{
			GameServices.GetAnalytics().TrackEvent("restore_purchase", new Dictionary<string, string>()
			{
				{ "type", "success" }
			});
		}

		public static void OnRestoreFail()
		{
			GameServices.GetAnalytics().TrackEvent("restore_purchase", new Dictionary<string, string>()
			{
				{ "type", "fail" }
			});
		}

		/// <summary>
		/// Every store action produces a store_funnel event tagged with the store type, action,
		/// item and current screen. Only SUCCESS adds the revenue call and the iap event.
		/// </summary>
		private static void TrackRevenue(StoreAction storeAction, string itemName, StoreItemType itemType, int amt,
			Dictionary<string, string> purchase)
		{
			var analyticsService = GameServices.GetAnalytics();

			analyticsService.TrackEvent("store_funnel", new Dictionary<string, string>
			{
				{
					"store_type", itemType == StoreItemType.REMOVE_ADS ? "remove_ads" : "theme_store"
				},
				{
					"type", StoreActionToAnalyticsType(storeAction)
				},
				{
					"item", itemType.ToString()
				},
				{ "screen", GameServices.GetGameScreenDataProvider().GetCurrentScreenName() }
			});

			if (storeAction == StoreAction.SUCCESS)
			{
				// The price comes from the fixed GetPrice table, not from the catalogue. For
				// remove ads, 1.99 times 100 is rounded to 199 before the int cast, since the cast
				// alone would truncate.
				var priceInCent = (int)Mathf.Round(GetPrice(itemType) * 100);

				analyticsService.TrackRevenue(priceInCent);

				// Building this dictionary calls CheckAndFireFirstPurchase, which sets its flag,
				// so only the first successful purchase ever reports isFirst as true.
				analyticsService.TrackEvent("iap", new Dictionary<string, string>
				{
					{ "amount", priceInCent.ToString() },
					{ "item", itemType.ToString() },
					{ "isFirst", CheckAndFireFirstPurchase() ? "true" : "false" }
				});
			}
		}

		public static string StoreActionToAnalyticsType(StoreAction storeAction)
		{
			// Actions not listed in the switch leave type null, and that null is returned.
			string type = null;
			switch (storeAction)
			{
				case StoreAction.CANCEL:
					type = "cancel";
					break;
				case StoreAction.FAIL:
					type = "fail";
					break;
				case StoreAction.ITEM_CLICKED:
					type = "itemClicked";
					break;
				case StoreAction.STORE_CLOSE:
					type = "storeClose";
					break;
				case StoreAction.STORE_OPEN:
					type = "storeOpen";
					break;
				case StoreAction.SUCCESS:
					type = "success";
					break;
			}

			return type;
		}

		private static bool CheckAndFireFirstPurchase()
		{
			// The stored flag becomes true on the first call, so every later call returns false.
			if (!GameServices.GetDB().GetBool(IS_FIRST_PURCHASE_KEY))
			{
				GameServices.GetDB().SetBool(IS_FIRST_PURCHASE_KEY, true);
				return true;
			}

			return false;
		}

		private static float GetPrice(StoreItemType itemType)
		{
			// Types not listed fall through to 0, so a SUCCESS for them reports zero cents.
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
			}

			return 0;
		}

		#endregion

		#region Secrets

		public static string GOOGLE_STOREKEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

		#endregion
	}
}
