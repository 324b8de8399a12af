/*
 * The store over the device's billing service. Start connects with the store key and asks for the
 * products of every known id; the listed products replace the cached catalogue, are cached and
 * sorted, and the inventory listeners are told. Purchases and restores run as requests; a request
 * still open when the store is destroyed is dropped with its callbacks.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.Store.AndroidStoreAdapter.Requests;
using Billing;
using UnityEngine;

namespace BrataRen.Framework.Services.Store.AndroidStoreAdapter
{
    internal class AndroidStoreAdapter : IStore
    {
        private List<StoreItem> _storeItems;
        private readonly List<Action> _inventoryListeners = new List<Action>();
        /// <summary>
        /// Each running request stays here from Run until its answer calls Finished, so Destroy can
        /// drop it. A request's Destroy clears its store and callbacks, so a billing answer that
        /// arrives afterwards returns early and calls neither success nor failure.
        /// </summary>
        private readonly List<IAndroidStoreRequest> _openRequests = new List<IAndroidStoreRequest>();

        public override void Awake()
        {
            // Whatever the cache load returns is what GetStoreItems hands out until a fetch
            // succeeds and SetStoreItems replaces it.
            _storeItems = loadCacheStoreItems();
        }

        public override void Start()
        {
            if (!BillingClient.IsReady)
            {
                // The fetch below is issued right away, without waiting for this setup callback. A
                // failed connection is only logged.
                BillingClient.StartConnection(StoreConfig.GOOGLE_STOREKEY, response =>
                {
                    if (response != BillingResponse.OK)
                    {
                        Debug.LogWarning("Store: billing connection failed: " + response);
                    }
                });
            }
            FetchProducts(null);
        }

        public override void Destroy()
        {
            // The loop walks a copy, so the list can change while it runs. Clearing the listeners
            // afterwards means a late answer cannot notify anyone.
            foreach (var request in _openRequests.ToArray())
            {
                request.Destroy();
            }
            _openRequests.Clear();
            _inventoryListeners.Clear();
            BillingClient.EndConnection();
        }

        public override List<StoreItem> GetStoreItems()
        {
            return _storeItems;
        }

        public override void FetchProducts(Action<bool> callback)
        {
            Run(new FetchProductsRequest(this, callback));
        }

        public override void PurchaseItem(StoreItemType itemType, Action success, Action failure)
        {
            Run(new PurchaseRequest(this, itemType, success, failure));
        }

        public override void RestorePurchases(Action success, Action failure)
        {
            Run(new RestoreRequest(this, success, failure));
        }

        public override void AddInventoryListener(Action callback)
        {
            // A callback that is already registered is not added again, so it runs only once for
            // each catalogue update.
            if (!_inventoryListeners.Contains(callback))
            {
                _inventoryListeners.Add(callback);
            }
        }

        public override void RemoveInventoryListener(Action callback)
        {
            _inventoryListeners.Remove(callback);
        }

        private void Run(IAndroidStoreRequest request)
        {
            // The request is added before Execute. The billing client may answer inside Execute,
            // and the answer's Finished call must find the request in the list to remove it.
            // Adding it afterwards would leave a finished request behind.
            _openRequests.Add(request);
            request.Execute();
        }

        internal void Finished(IAndroidStoreRequest request)
        {
            _openRequests.Remove(request);
        }

        internal void SetStoreItems(List<StoreItem> items)
        {
            // The list is cached in the order it arrived. It is then sorted in place with
            // StoreItemComparer: by Type, then by ordinal id, so items of the same type keep a
            // fixed order.
            cacheStoreItems(items);
            items.Sort(new StoreItem.StoreItemComparer());
            _storeItems = items;
            // Listeners are called from a copy, so a listener may add or remove listeners while it
            // runs.
            foreach (var listener in _inventoryListeners.ToArray())
            {
                listener();
            }
        }
    }
}
