/*
 * Defines the contract every store provider implements and adds a catalogue cache shared by all of
 * them, kept in a DictionaryFile under the key storeItems. cacheStoreItems serializes a list to
 * JSON and writes it. loadCacheStoreItems reads it back through the private CachedStoreItem shape,
 * and falls back to a built-in default list when nothing is stored or the text cannot be read.
 */
using System;
using System.Collections.Generic;

using BrataRen.Framework.GGAnalytics.SDK;
using BrataRen.Framework.Util;
using UnityEngine;

namespace BrataRen.Framework.Services.Store
{
	public abstract class IStore : IProvider, IService
	{
		/// <summary>
		/// There is one cache instance per provider object, and both cache methods go through it
		/// under the same storeItems key.
		/// </summary>
		private readonly DictionaryFile db = new DictionaryFile("cachedStoreItems", string.Empty, string.Empty);

		public abstract void Awake();

		public abstract void Start();

		public abstract void Destroy();

		public abstract List<StoreItem> GetStoreItems();

		public abstract void FetchProducts(Action<bool> callback);

		public abstract void PurchaseItem(StoreItemType itemType, Action success, Action failure);

		public abstract void RestorePurchases(Action success, Action failure);

		public abstract void AddInventoryListener(Action callback);

		public abstract void RemoveInventoryListener(Action callback);

		#region Cache

		internal void cacheStoreItems(List<StoreItem> items)
		{
			db.SetString("storeItems", Json.Serialize(items));
			db.Write();
		}

		internal List<StoreItem> loadCacheStoreItems()
		{
			var serializedItems = db.GetString("storeItems");
			List<StoreItem> items = null;
			// A missing key yields the defaults rather than an empty list.
			if (serializedItems == null)
			{
				items = getDefaultItems();
			}
			else
			{
				try
				{
					// Any exception here is caught below and also yields the defaults. This
					// includes the NullReferenceException from the loop when the JSON text is the
					// literal null. A stored empty array still gives an empty list.
					var cachedList = Json.Deserialize<List<CachedStoreItem>>(serializedItems);
					items = new List<StoreItem>();
					foreach (var cachedItem in cachedList)
					{
						items.Add(new StoreItem(
							cachedItem.id,
							cachedItem.Title,
							cachedItem.Description,
							cachedItem.Price,
							cachedItem.CurrencyCode));
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Loading store items from cache failed! " + e.Message);
					items = getDefaultItems();
				}
			}

			return items;
		}

		private List<StoreItem> getDefaultItems()
		{
			// Builds a new list on each call, so callers may change it. It holds the same thirteen
			// ids as the mock catalogue, with string.Empty for price and currency code.
			return new List<StoreItem>
			{
				new StoreItem("1010_removeads", "Remove Ads", "Removes ads", string.Empty, string.Empty),
				new StoreItem("1010_theme_autumn", "Autumn", "Theme Autumn", string.Empty, string.Empty),
				new StoreItem("1010_theme_black", "Black", "Theme Black", string.Empty, string.Empty),
				new StoreItem("1010_theme_garrage", "Garrage", "Theme Garrage", string.Empty, string.Empty),
				new StoreItem("1010_theme_ice", "Ice", "Theme Ice", string.Empty, string.Empty),
				new StoreItem("1010_theme_purple", "Purple", "Theme Purple", string.Empty, string.Empty),
				new StoreItem("1010_theme_summer", "Summer", "Theme Summer", string.Empty, string.Empty),
				new StoreItem("1010_theme_autumn_b", "Autumn", "Theme Autumn", string.Empty, string.Empty),
				new StoreItem("1010_theme_black_b", "Black", "Theme Black", string.Empty, string.Empty),
				new StoreItem("1010_theme_garrage_b", "Garrage", "Theme Garrage", string.Empty, string.Empty),
				new StoreItem("1010_theme_ice_b", "Ice", "Theme Ice", string.Empty, string.Empty),
				new StoreItem("1010_theme_purple_b", "Purple", "Theme Purple", string.Empty, string.Empty),
				new StoreItem("1010_theme_summer_b", "Summer", "Theme Summer", string.Empty, string.Empty)
			};
		}

		/// <summary>
		/// Used only to deserialize cached entries. Its five fields feed the StoreItem constructor
		/// in that order.
		/// </summary>
		private class CachedStoreItem
		{
			public string id;

			public string Title;

			public string Description;

			public string Price;

			public string CurrencyCode;
		}

		#endregion

	}
}
