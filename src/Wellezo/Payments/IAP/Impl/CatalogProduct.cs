/*
 * Mutable record of one catalog entry: its identifiers, USD amount, display data, priority, tags,
 * metadata and adjustments, together with a minimal validity check and a debug string.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
    public class CatalogProduct
    {
        public CatalogProduct()
        {
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public Decimal UsdAmount { get; set; }

        public int GameSkuId { get; set; }

        public string ProductId { get; set; }

        public string Category { get; set; }

        public string ImageUrl { get; set; }

        public Int32 Priority { get; set; }

        public List<string> Tags { get; set; }

        public Dictionary<string, object> Metadata { get; set; }

        public Dictionary<string, long> Adjustments { get; set; }


        /// <summary>
        /// Determines whether all required properties of this instance are set to non-empty values.
        /// </summary>
        public bool IsValid()
        {
            // Despite the summary, only Id and ProductId are checked, and only against null. An
            // empty string passes, and Name, UsdAmount and the other fields are not considered.
            return Id != null
                && ProductId != null;
        }

        public override string ToString()
        {
            // Tags, Metadata and Adjustments are formatted through GetCollectionAsString; the
            // scalar fields print as they are.
            return string.Format("[Id={0}, Name={1}, UsdAmount={2}, GameSkuId={3}, ProductId={4}, Category={5}, ImageUrl={6}, Priority={7}, Tags={8}, Metadata={9}, Adjustments={10}]", Id, Name, UsdAmount, GameSkuId, ProductId, Category, ImageUrl, Priority, Tags.GetCollectionAsString(), Metadata.GetCollectionAsString(), Adjustments.GetCollectionAsString());
        }
    }
}
