/*
 * Declares the lifecycle, catalogue, purchase and listener calls that every store provider
 * implements, and gives providers a shared local cache of the catalogue. cacheStoreItems
 * serialises a list to JSON under one key of a DictionaryFile and then writes the file.
 * loadCacheStoreItems reads that key back and rebuilds StoreItem objects through a field-only
 * holder. When nothing is cached or the cached text can't be read, it returns a built-in catalogue
 * with empty prices, so loading never returns null.
 */
using Assets.Scripts.Framework.Util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Store
{
    public abstract class Store : Provider
    {
        public abstract void Awake();
        public abstract void Start();
        public abstract void Destroy();
        public abstract List<StoreItem> GetStoreItems();

        public abstract void PurchaseItem(StoreItemType itemType, Action success, Action failure);
        public abstract void RestorePurchases(Action success, Action failure);
        public abstract void AddInventoryListener(Action callback);
        public abstract void RemoveInventoryListener(Action callback);

        /// <summary>
        /// Both cache methods work through this one handle and the storeItems key.
        /// </summary>
        private readonly DictionaryFile db = new DictionaryFile("cachedStoreItems", string.Empty, string.Empty);
        internal void cacheStoreItems(List<StoreItem> items)
        {
            db.SetString("storeItems", Json.Serialize(items), true);
            db.Write();
        }

        internal List<StoreItem> loadCacheStoreItems()
        {
            // A missing key yields null, which selects the defaults below rather than an empty
            // list.
            var json = db.GetString("storeItems", null);
            List<StoreItem> items;
            
            if (json == null)
            {
                items = getDefaultItems();
            }
            else
            {
                try
                {
                    // A null result makes the foreach throw, and the catch turns that into the
                    // defaults. A failure part way through discards any entries already built.
                    var deserialized = Json.Deserialize<List<CachedStoreItem>>(json);
                    items = new List<StoreItem>();
                    foreach (var cachedItem in deserialized)
                    {
                        items.Add(new StoreItem(cachedItem.id, cachedItem.Title, cachedItem.Description, cachedItem.Price, cachedItem.CurrencyCode));
                    }
                }
                catch (Exception e)
                {
                    // The error is logged rather than rethrown, so a broken cache still leaves the
                    // caller with a usable list.
                    Debug.LogError("Loading store items from cache failed! " + e.Message);
                    items = getDefaultItems();
                }
            }

            return items;
        }

        protected Store()
        {
        }

        /// <summary>
        /// Receives the deserialized entries. Each one is then copied into a StoreItem in the order
        /// id, title, description, price, currency code.
        /// </summary>
        private class CachedStoreItem
        {
            public string id;

            public string Title;

            public string Description;

            public string Price;

            public string CurrencyCode;
        }

        /// <summary>
        /// Fallback catalogue with the same product ids as the mock list but empty price and
        /// currency. It is built fresh on each call, so a caller can change it without touching
        /// later results.
        /// </summary>
        private List<StoreItem> getDefaultItems()
        {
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
                new StoreItem("1010_theme_summer_b", "Summer", "Theme Summer", string.Empty, string.Empty),
            };
        }
    }
}
