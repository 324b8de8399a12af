/*
 * Forwards every Store call unchanged to an Android store adapter created with the provider, so
 * the rest of the game works against the Store type while the adapter does the billing work.
 * Lifecycle calls, inventory listeners, purchases and restores all pass straight through, so their
 * call order and callbacks follow the adapter's own rules.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Store.AndroidStoreAdapter;
using Assets.Scripts.Common.DataStructures.LimitedStack;

namespace Assets.Scripts.Framework.Services.Store
{
    internal class StoreProvider : Store
    {
        /// <summary>
        /// Created together with the provider, so each provider owns its own separate adapter.
        /// </summary>
        private Store store = new AndroidStoreAdapter.AndroidStoreAdapter();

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

        public override void AddInventoryListener(System.Action callback)
        {
            store.AddInventoryListener(callback);
        }

        public override void RemoveInventoryListener(System.Action callback)
        {
            store.RemoveInventoryListener(callback);
        }

        public override void PurchaseItem(StoreItemType itemType, System.Action success, System.Action failure)
        {
            store.PurchaseItem(itemType, success, failure);
        }

        public override void RestorePurchases(System.Action success, System.Action failure)
        {
            store.RestorePurchases(success, failure);
        }


    }
}
