/*
 * Serves a fixed, built-in catalogue in place of a real store. Start takes the built-in list,
 * writes it to the base class's cache and sorts it, and GetStoreItems then hands back that same
 * list. PurchaseItem runs the item's unlock function and reports success. RestorePurchases reports
 * success at once. Neither ever calls its failure callback, and listener registration keeps
 * nothing.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Util;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Store
{
    internal class MockStoreProvider : Store
    {
        public MockStoreProvider()
        {
        }

        /// <summary>
        /// Built-in catalogue: one ad-removal item plus two sets of the same six themes, with the
        /// _b set priced higher.
        /// </summary>
        private readonly List<StoreItem> _items = new List<StoreItem>()
            {
                new StoreItem("1010_removeads", "Remove Ads", "Removes adds.", "1.99 TL", "TL"),

                new StoreItem("1010_theme_autumn", "Autumn", "Theme Autumn", "0.99 TL", "TL"),
                new StoreItem("1010_theme_black", "   Black", "Theme Black", "0.99 TL", "TL"),
                new StoreItem("1010_theme_garrage", "Garrage", "Theme Garrage", "0.99 TL", "TL"),
                new StoreItem("1010_theme_ice", "Ice", "Theme Ice", "0.99 TL", "TL"),
                new StoreItem("1010_theme_purple", "Purple", "Theme Purple", "0.99 TL", "TL"),
                new StoreItem("1010_theme_summer", "Summer", "Theme Summer", "0.99 TL", "TL"),

                new StoreItem("1010_theme_autumn_b", "Autumn", "Theme Autumn", "10.99 TL", "TL"),
                new StoreItem("1010_theme_black_b", "Black", "Theme Black", "10.99 TL", "TL"),
                new StoreItem("1010_theme_garrage_b", "Garrage", "Theme Garrage", "10.99 TL", "TL"),
                new StoreItem("1010_theme_ice_b", "Ice", "Theme Ice", "10.99 TL", "TL"),
                new StoreItem("1010_theme_purple_b", "Purple", "Theme Purple", "10.99 TL", "TL"),
                new StoreItem("1010_theme_summer_b", "Summer", "Theme Summer", "10.99 TL", "TL"),
            };

        /// <summary>
        /// Null until Start runs, so GetStoreItems returns null before then.
        /// </summary>
        private List<StoreItem> _storeItems;

        public override void Awake()
        {
        }

        public override void Start()
        {
            _storeItems = loadCacheStoreItems();
            // From here _storeItems is the same list object as _items, so the sort below reorders
            // _items itself, and every caller of GetStoreItems shares that list.
            _storeItems = _items;
            // Caching happens before the sort, so the stored JSON keeps the declaration order.
            cacheStoreItems(_storeItems);
            _storeItems.Sort(new StoreItem.StoreItemComparer());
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

        public override void PurchaseItem(StoreItemType itemType, Action success, Action failure)
        {
            Debug.Log(("MOCK PurchaseItem " + itemType));
            // getPrice always returns 0, so this value and the log below are always 0.
            double valueToDog = Mathf.Round(getPrice(itemType) * 100);
            Debug.Log("price value: " + valueToDog);
            // The unlock runs before success is invoked, so the success callback already sees the
            // item unlocked.
            StoreItem.GetFunction(itemType)();
            Debug.Log(">>>>>>>>>>>> " + StoreItem.GetProductId(itemType));
            success();
        }

        public override void RestorePurchases(Action success,Action failure)
        {
            success();
        }

        private static float getPrice(StoreItemType itemType)
        {          
            return 0;
        }

        public bool isStoreLoaded()
        {
            return false;
        }

    }
}
