/*
 * Supplies a fixed test catalogue and completes every purchase and restore at once, without
 * charging. Start turns the hard-coded list into the catalogue, writes it to the base class cache
 * and sorts it. PurchaseItem calls StoreItem's per-type function and reports a sale to analytics
 * only when that function says the item was not owned before.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace BrataRen.Framework.Services.Store
{
	internal class MockStoreProvider : IStore
	{
		/// <summary>
		/// Thirteen entries: remove ads, six themes, and a second id ending in _b for each theme
		/// with a higher price string.
		/// </summary>
		private readonly List<StoreItem> _items = new List<StoreItem>()
		{
			new StoreItem("1010_removeads", "Remove Ads", "Removes adds.", price: "1.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_autumn", "Autumn", "Theme Autumn", price: "0.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_black", "   Black", "Theme Black", price: "0.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_garrage", "Garrage", "Theme Garrage", price: "0.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_ice", "Ice", "Theme Ice", price: "0.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_purple", "Purple", "Theme Purple", price: "0.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_summer", "Summer", "Theme Summer", price: "0.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_autumn_b", "Autumn", "Theme Autumn", price: "10.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_black_b", "Black", "Theme Black", price: "10.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_garrage_b", "Garrage", "Theme Garrage", price: "10.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_ice_b", "Ice", "Theme Ice", price: "10.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_purple_b", "Purple", "Theme Purple", price: "10.99 TL", currencyCode: "TL"),
			new StoreItem("1010_theme_summer_b", "Summer", "Theme Summer", price: "10.99 TL", currencyCode: "TL")
		};

		private List<StoreItem> _storeItems;

		public override void Awake()
		{
		}

		public override void Start()
		{
			_storeItems = loadCacheStoreItems();
			// _storeItems now refers to the same list object as _items, so the sort below reorders
			// _items too. Caching runs before sorting, so the stored copy keeps the declaration
			// order.
			_storeItems = _items;
			cacheStoreItems(_storeItems);
			_storeItems.Sort(new StoreItem.StoreItemComparer());
		}

		public override void FetchProducts(Action<bool> callback)
		{
		}

		public override void Destroy()
		{
		}

		public override List<StoreItem> GetStoreItems()
		{
			return _storeItems;
		}

		public override void AddInventoryListener(Action callback)
		{
		}

		public override void RemoveInventoryListener(Action callback)
		{
		}

		#region Buy&Restore

		public override void PurchaseItem(StoreItemType itemType, Action success, Action failure)
		{
			Debug.Log("MOCK PurchaseItem " + itemType);

			var priceValue = Mathf.Round(getPrice(itemType) * 100);
			Debug.Log("price value: " + priceValue);
			// The boolean result decides whether the success analytics below run. When it is true
			// they are skipped, but success is still called.
			var isItemAlreadyPurchased = StoreItem.GetFunction(itemType)();
			if (!isItemAlreadyPurchased)
			{
				var purchase = new Dictionary<string, string>
				{
					{ "transactionId", "MOCK_TRANSACTION_ID" }
				};

				StoreItem.GetAnalyticsFunction(itemType)(StoreAction.SUCCESS, purchase);
			}

			Debug.Log(">>>>>>>>>>>> " + StoreItem.GetProductId(itemType));

			// success runs on every path, and failure is never called.
			success();
		}

		public override void RestorePurchases(Action success, Action failure)
		{
			// The success callback runs before the restore event is tracked.
			success();
			StoreConfig.OnRestoreSuccess();
		}

		private static float getPrice(StoreItemType itemType)
		{
			return 0f;
		}

		#endregion
		public bool isStoreLoaded()
		{
			return false;
		}
	}
}
