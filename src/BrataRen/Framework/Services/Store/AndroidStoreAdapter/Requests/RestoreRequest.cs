/*
 * Restores what the billing service reports as owned: each owned product's item is granted again.
 */
using System;
using System.Collections.Generic;
using Billing;

namespace BrataRen.Framework.Services.Store.AndroidStoreAdapter.Requests
{
    internal class RestoreRequest : IAndroidStoreRequest
    {
        private AndroidStoreAdapter _store;
        private Action _success;
        private Action _failure;

        public RestoreRequest(AndroidStoreAdapter store, Action success, Action failure)
        {
            _store = store;
            _success = success;
            _failure = failure;
        }

        public void Execute()
        {
            BillingClient.QueryPurchases(OnPurchases);
        }

        private void OnPurchases(BillingResponse response, List<Purchase> purchases)
        {
            if (_store == null)
            {
                return;
            }
            // The request unregisters and clears itself before calling out, as the other requests
            // do. This way the callbacks can start new requests.
            var success = _success;
            var failure = _failure;
            _store.Finished(this);
            Destroy();

            if (response != BillingResponse.OK)
            {
                // The caller's failure callback runs before StoreConfig.OnRestoreFail. Nothing is
                // granted on a failed query.
                failure();
                StoreConfig.OnRestoreFail();
                return;
            }
            foreach (var purchase in purchases)
            {
                StoreItemType itemType;
                // Owned products whose id is not in StoreConfig.StoreItems are skipped. The
                // function's return value is ignored here. An empty purchase list still ends in
                // success with nothing granted.
                if (StoreConfig.StoreItems.TryGetValue(purchase.ProductId, out itemType))
                {
                    StoreItem.GetFunction(itemType)();
                }
            }
            // The caller's success callback runs before StoreConfig.OnRestoreSuccess.
            success();
            StoreConfig.OnRestoreSuccess();
        }

        public void Destroy()
        {
            _store = null;
            _success = null;
            _failure = null;
        }
    }
}
