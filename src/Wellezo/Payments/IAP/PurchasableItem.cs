/*
 * Describes one product a player can buy. It is built from catalog data, optionally overlaid with
 * store data, and stored as a plain dictionary. FromDictionary reads back the keys ToDictionary
 * writes and returns null when the id or the product id is missing. Equality compares most fields,
 * including collection contents. The hash uses only the product id, which stays consistent with
 * Equals because equal items always share a product id.
 */
using System;
using System.Collections.Generic;
using Wellezo.Payments.IAP.Impl;
using System.Globalization;
using System.Linq;
using Wellezo.Core.Util;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.ZLogger;

namespace Wellezo.Payments.IAP
{
	public class PurchasableItem 
    {
        /// <summary>
        /// Fixed US culture, used so the catalog-derived display price is formatted as US dollars
        /// whatever the device locale is.
        /// </summary>
        private static readonly CultureInfo usdCulture = CultureUtil.GetCultureInfo("en-US");
        /// <summary>
        /// Used by FromDictionary, which fills the properties one by one after construction.
        /// </summary>
        private PurchasableItem()
        {
            
        }

        /// <summary>
        /// Minimal item holding only a product id; every other field stays at its default value.
        /// </summary>
        public PurchasableItem(string productId)
        {
            this.ProductId = productId;
        }

        /// <summary>
        /// Catalog values are applied first, with USD pricing. When a store product is given, its
        /// name, description, price, currency and product id then replace the catalog values, so
        /// store data wins. Category, priority, tags, metadata and adjustments always come from the
        /// catalog. Without a store product, Description stays null. cp must not be null, because
        /// its members are read unconditionally.
        /// </summary>
        public PurchasableItem(CatalogProduct cp, StoreProduct sp = null)
        {
            this.CatalogInfo = cp;
            this.Id = cp.Id;
            this.GameSkuId = cp.GameSkuId;
            this.Category = cp.Category;
            this.Priority = cp.Priority;
            this.Tags = cp.Tags;
            this.Metadata = cp.Metadata;
            this.Adjustments = cp.Adjustments;
            this.Name = cp.Name;
            this.Currency = "USD";
            // Formats the catalog USD amount with the US culture's currency pattern, so the
            // fallback price always shows in dollars.
            this.DisplayPrice = string.Format(usdCulture, "{0:C}", cp.UsdAmount);
            this.PriceAmount = cp.UsdAmount;
            this.ProductId = cp.ProductId;

            this.StoreInfo = sp;
            if(sp != null)
            {
                this.Name =  sp.Name;
                this.Description = sp.Description;
                this.DisplayPrice = sp.DisplayPrice;
                this.PriceAmount = sp.PriceAmount;
                this.Currency = sp.Currency;
                this.ProductId = sp.ProductId;
            }
        }

        public string Id { get; private set; }
        public int GameSkuId { get; private set; }
        public string Name { get; private set; }
		public string Description { get; private set; }
	    public string DisplayPrice { get; private set; }
        public decimal PriceAmount { get; private set; }
        public string Currency { get; private set; }
        public string ProductId { get; private set; }
        public string Category { get; private set; }
        public int Priority { get; private set; }
        public List<string> Tags { get; private set; }
        public Dictionary<string, object> Metadata { get; private set; }
        public Dictionary<string, long> Adjustments { get; private set; }

        public StoreProduct StoreInfo { get; private set; }
        public CatalogProduct CatalogInfo { get; private set; }

        /// <summary>
        /// Keys here must match the ones FromDictionary reads. The collections go into the map as
        /// the same instances the item holds, not as copies.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> itemMap = new Dictionary<string, object>()
            {
                { "id", Id },
                { "product_id", ProductId},
                { "game_sku_id", GameSkuId},
                { "name", Name},
                { "description", Description},
                { "display_price", DisplayPrice},
                { "price_amount", PriceAmount},
                { "currency", Currency},
                { "category", Category},
                { "priority", Priority},
                { "adjustments", Adjustments},
                { "metadata", Metadata},
                { "tags", Tags}
            };
            return itemMap;
        }

        /// <summary>
        /// Missing keys fall back to the defaults of the lookup helpers. The result is null when
        /// Validate fails, so callers must check for null.
        /// </summary>
        public static PurchasableItem FromDictionary(Dictionary<string, object> itemMap)
        {
            PurchasableItem item = new PurchasableItem();
            item.Id = itemMap.GetString("id");
            item.ProductId = itemMap.GetString("product_id");
            item.GameSkuId = itemMap.GetInt("game_sku_id");
            item.Name = itemMap.GetString("name");
            item.Description = itemMap.GetString("description");
            item.DisplayPrice = itemMap.GetString("display_price");

            // The price is read as text and parsed. For example, "4.99" gives 4.99m, while text
            // that cannot be parsed is logged and leaves PriceAmount at 0.
            var tempPriceAmount = itemMap.GetString("price_amount", "0");
            var priceAmount = 0m;
            if (!decimal.TryParse(tempPriceAmount, out priceAmount)) 
            {
                Log<PurchasableItem>.Error("Could not convert {0} to decimal", tempPriceAmount);
            }
            item.PriceAmount = priceAmount;
            item.Currency = itemMap.GetString("currency");
            item.Category = itemMap.GetString("category");
            item.Priority = itemMap.GetInt("priority");
            // Adjustments always starts as a new empty dictionary and is filled entry by entry
            // through SafeForEach, so it is not null after loading even when the stored map is
            // absent.
            item.Adjustments = new Dictionary<string, long>();
            var adjustmentsMap = itemMap.GetDictionaryOrDefault("adjustments");
            Action<string, long> addAdjustment = (key, value) => {
                item.Adjustments.Add(key, value);
            };
            adjustmentsMap.SafeForEach(addAdjustment);
            // Unlike adjustments, metadata and tags pass null as the default for a missing key.
            item.Metadata = itemMap.GetDictionary("metadata", null);
            item.Tags = itemMap.GetList<string>("tags", null);

            // Items without an id or product id are dropped here instead of being returned
            // half-filled.
            if (!item.Validate())
            {
                return null;
            }
            return item;
        }

        /// <summary>
        /// Compares the ids, name, pricing, product id and priority, plus the three collections by
        /// content. Description and Category are not part of the comparison.
        /// </summary>
        public override bool Equals(Object obj)
        {
            PurchasableItem item = obj as PurchasableItem;
            if (item == null)
            {
                return false;
            }
            // Collections match when both sides are null, or when both are non-null with equal
            // contents.
            return Id == item.Id
                && GameSkuId == item.GameSkuId
                && Name == item.Name
                && DisplayPrice == item.DisplayPrice
                && PriceAmount == item.PriceAmount
                && Currency == item.Currency
                && ProductId == item.ProductId
                && Priority == item.Priority
                && ((Tags == null && item.Tags == null) || (Tags != null && item.Tags != null && Tags.SequenceEqual(item.Tags)))
                && ((Metadata == null && item.Metadata == null) || (Metadata != null && item.Metadata != null && Metadata.SequenceEqual(item.Metadata)))
                && ((Adjustments == null && item.Adjustments == null) || (Adjustments != null && item.Adjustments != null && Adjustments.SequenceEqual(item.Adjustments)));
        }

        /// <summary>
        /// Null product ids hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return ProductId == null ? 0 : ProductId.GetHashCode();
        }

        /// <summary>
        /// An item is valid only when both identifiers are present.
        /// </summary>
        private bool Validate()
        {
            return Id != null && ProductId != null;
        }

        public override string ToString()
        {
            return String.Format("[PurchasableItem: Id={0}, GameSkuId={1}, Name={2}, Description={3}, DisplayPrice={4}, PriceAmount={5}, Currency={6}, ProductId={7}, Category={8}, Priority={9}, Tags={10}, Metadata={11}, Adjustments={12}]", Id, GameSkuId, Name, Description, DisplayPrice, PriceAmount, Currency, ProductId, Category, Priority, Tags.GetCollectionAsString(), Metadata.GetCollectionAsString(), Adjustments.GetCollectionAsString());
        }
    }
}
