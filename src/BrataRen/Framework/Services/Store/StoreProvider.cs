/*
 * Passes every store call straight through to one AndroidStoreAdapter. Lifecycle hooks, item
 * listing, inventory listeners, purchases, restores and product fetches all forward their
 * arguments and return its results unchanged. The provider keeps no state and adds no checks, so
 * callback timing and failure paths are the adapter's, and the owner must call Awake, Start and
 * Destroy here for the adapter to receive them.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Store.AndroidStoreAdapter;

namespace BrataRen.Framework.Services.Store
{
    internal class StoreProvider : IStore
    {
        /// <summary>
        /// Built by the field initializer, so it exists before the empty constructor body runs and
        /// is never swapped afterwards.
        /// </summary>
        private IStore store = new AndroidStoreAdapter.AndroidStoreAdapter();

        public StoreProvider()
        {

        }

        public override void Awake()
        {
            store.Awake();
        }

        public override void Start()
        {
            store.Start();
        }

        public override void Destroy()
        {
            store.Destroy();
        }

        public override List<StoreItem> GetStoreItems()
        {
            return store.GetStoreItems();
        }

        public override void AddInventoryListener(Action callback)
        {
            store.AddInventoryListener(callback);
        }

        public override void RemoveInventoryListener(Action callback)
        {
            store.RemoveInventoryListener(callback);
        }

        public override void PurchaseItem(StoreItemType itemType, Action success, Action failure)
        {
            store.PurchaseItem(itemType, success, failure);
        }

        public override void RestorePurchases(Action success, Action failure)
        {
            store.RestorePurchases(success, failure);
        }

        public override void FetchProducts(Action<bool> callback)
        {
            store.FetchProducts(callback);
        }
    }
}
