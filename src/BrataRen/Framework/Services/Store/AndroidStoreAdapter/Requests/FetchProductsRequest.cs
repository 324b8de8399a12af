/*
 * Asks the billing service for the products of every id the store knows and hands the listed ones
 * to the store. The callback tells whether any product could be listed.
 */
using System;
using System.Collections.Generic;
using Billing;

namespace BrataRen.Framework.Services.Store.AndroidStoreAdapter.Requests
{
    internal class FetchProductsRequest : IAndroidStoreRequest
    {
        private AndroidStoreAdapter _store;
        private Action<bool> _callback;

        public FetchProductsRequest(AndroidStoreAdapter store, Action<bool> callback)
        {
            _store = store;
            _callback = callback;
        }

        public void Execute()
        {
            BillingClient.QueryProductDetails(StoreConfig.StoreItems.Keys, OnProducts);
        }

        private void OnProducts(BillingResponse response, List<ProductDetails> products)
        {
            // A null store means the request was destroyed before the billing answer came. The
            // answer is dropped and the callback is not called.
            if (_store == null)
            {
                return;
            }
            // An OK answer with no products also counts as failure, and the previous catalogue
            // stays. When the response is not OK, the short-circuit skips reading products.
            bool success = response == BillingResponse.OK && products.Count > 0;
            if (success)
            {
                var items = new List<StoreItem>();
                foreach (var product in products)
                {
                    // Price holds the billing service's formatted text, such as "€1.99". The
                    // currency code is kept apart from it.
                    items.Add(new StoreItem(product.ProductId, product.Title, product.Description,
                        price: product.FormattedPrice, currencyCode: product.PriceCurrencyCode));
                }
                _store.SetStoreItems(items);
            }
            // The callback is copied before Destroy clears the field. The request is out of the
            // open list before the callback runs, so the callback may safely start a new fetch.
            var callback = _callback;
            _store.Finished(this);
            Destroy();
            if (callback != null)
            {
                callback(success);
            }
        }

        public void Destroy()
        {
            _store = null;
            _callback = null;
        }
    }
}
