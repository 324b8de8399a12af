/*
 * A product of the store as the billing service lists it: id, title, description, the price text
 * to show and its currency. Its type comes from StoreConfig's id table (NONE for an unknown id);
 * the static helpers find a type's unlock function, analytics function and product id.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Store
{
    public class StoreItem
    {
        public string id;
        public string Title;
        public string Description;
        public string Price;
        public string CurrencyCode;

        public StoreItem(string id, string title, string description, string price, string currencyCode)
        {
            this.id = id;
            Title = title;
            Description = description;
            Price = price;
            CurrencyCode = currencyCode;
        }

        public StoreItemType Type
        {
            get
            {
                StoreItemType type;
                return id != null && StoreConfig.StoreItems.TryGetValue(id, out type) ? type : StoreItemType.NONE;
            }
        }

        public static Func<bool> GetFunction(StoreItemType itemType)
        {
            return StoreConfig.ItemFunction[itemType];
        }

        public static Action<StoreAction, Dictionary<string, string>> GetAnalyticsFunction(StoreItemType itemType)
        {
            return StoreConfig.ItemAnalyticsFunction[itemType];
        }

        /// <summary>
        /// The product sold for a type under the current theme price variant, or null.
        /// </summary>
        public static string GetProductId(StoreItemType itemType)
        {
            foreach (var item in StoreConfig.ModifiedStoreItems)
            {
                if (item.Value == itemType)
                {
                    return item.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Orders items by type (remove ads first, then the themes), then by id.
        /// </summary>
        public class StoreItemComparer : IComparer<StoreItem>
        {
            public int Compare(StoreItem x, StoreItem y)
            {
                int byType = x.Type.CompareTo(y.Type);
                return byType != 0 ? byType : string.CompareOrdinal(x.id, y.id);
            }
        }
    }
}
