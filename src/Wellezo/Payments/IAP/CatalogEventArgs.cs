/*
 * Event data that carries the purchasable item list before and after a catalog change, as two
 * public fields filled by the constructor.
 */
using System;
using System.Collections.ObjectModel;

namespace Wellezo.Payments.IAP
{
    public class CatalogEventArgs : EventArgs
    {
        public ReadOnlyCollection<PurchasableItem> OldPurchasableItems;
        public ReadOnlyCollection<PurchasableItem> NewPurchasableItems;

        public CatalogEventArgs (ReadOnlyCollection<PurchasableItem> oldPurchasableItems, ReadOnlyCollection<PurchasableItem> newPurchasableItems)
        {
            OldPurchasableItems = oldPurchasableItems;
            NewPurchasableItems = newPurchasableItems;
        }
    }
}
