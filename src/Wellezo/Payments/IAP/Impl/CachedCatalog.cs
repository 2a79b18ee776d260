/*
 * Pairs a set of purchasable items with the timestamp of the catalog they came from. Both values
 * are fixed at construction through private setters, and ToString formats the items with
 * GetCollectionAsString.
 */
using System;
using System.Collections.Generic;

using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
    public class CachedCatalog
    {
        public CachedCatalog(IEnumerable<PurchasableItem> items, DateTime catalogTimestamp)
        {
            Items = items;
            CatalogTimestamp = catalogTimestamp;
        }

        public IEnumerable<PurchasableItem> Items { get; private set; }

        public DateTime CatalogTimestamp { get; private set; }

        public override string ToString()
        {
            return string.Format("[Items={0}, CatalogTimestamp={1}]", Items.GetCollectionAsString(), CatalogTimestamp);
        }
    }
}
