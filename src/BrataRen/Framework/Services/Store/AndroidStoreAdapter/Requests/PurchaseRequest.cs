/*
 * Buys the product of an item type. Only a paid purchase grants the item (StoreConfig's unlock
 * function) and, when it was not owned before, reports the sale; a cancelled or failed purchase
 * is reported to the store funnel and ends in failure.
 */
using System;
using System.Collections.Generic;
using Billing;
using UnityEngine;

namespace BrataRen.Framework.Services.Store.AndroidStoreAdapter.Requests
{
    internal class PurchaseRequest : IAndroidStoreRequest
    {
        private AndroidStoreAdapter _store;
        private readonly StoreItemType _itemType;
        private Action _success;
        private Action _failure;

        public PurchaseRequest(AndroidStoreAdapter store, StoreItemType itemType, Action success, Action failure)
        {
            _store = store;
            _itemType = itemType;
            _success = success;
            _failure = failure;
        }

        public void Execute()
        {
            // GetProductId gives null when no entry of StoreConfig.ModifiedStoreItems maps to this
            // type. That null is passed to the billing client as is.
            BillingClient.LaunchPurchaseFlow(StoreItem.GetProductId(_itemType), OnPurchase);
        }

        private void OnPurchase(BillingResponse response, Purchase purchase)
        {
            if (_store == null)
            {
                return;
            }
            // Both callbacks are copied before Destroy nulls them. The request leaves the store's
            // open list before either callback runs. _itemType is readonly and survives Destroy,
            // so it stays usable below.
            var success = _success;
            var failure = _failure;
            _store.Finished(this);
            Destroy();

            if (response == BillingResponse.OK)
            {
                // The type's function from StoreConfig is called here to grant the item. A true
                // result is read as "owned before", and then no SUCCESS is reported. success()
                // runs in both cases.
                var isItemAlreadyPurchased = StoreItem.GetFunction(_itemType)();
                if (!isItemAlreadyPurchased)
                {
                    StoreItem.GetAnalyticsFunction(_itemType)(StoreAction.SUCCESS, new Dictionary<string, string>
                    {
                        { "transactionId", purchase.OrderId },
                        { "productId", purchase.ProductId }
                    });
                }
                success();
            }
            else
            {
                Debug.Log("Store: purchase of " + _itemType + " ended with " + response);
                // USER_CANCELED is reported as CANCEL. Every other non-OK answer, including UNPAID
                // and ITEM_ALREADY_OWNED, is reported as FAIL and ends in failure(). No data
                // dictionary is sent.
                StoreItem.GetAnalyticsFunction(_itemType)(
                    response == BillingResponse.USER_CANCELED ? StoreAction.CANCEL : StoreAction.FAIL, null);
                failure();
            }
        }

        public void Destroy()
        {
            _store = null;
            _success = null;
            _failure = null;
        }
    }
}
