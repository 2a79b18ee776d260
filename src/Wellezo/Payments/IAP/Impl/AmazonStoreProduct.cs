/*
 * Amazon variant of StoreProduct whose only rule of its own is validity: a product counts as valid
 * when its ID, name, description and display price are all non-null.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
    public class AmazonStoreProduct : StoreProduct
    {

        /// <summary>
        /// Currency defaults to null and priceAmount to 0, the value the DecimalConstant attribute
        /// encodes. AmazonStore passes only the first four arguments.
        /// </summary>
        public AmazonStoreProduct(string productId, string name, string description, string displayPrice, [Optional, DefaultParameterValue(null)] string currency, [Optional, DecimalConstant(0, 0, 0u, 0u, 0u)] decimal priceAmount) : base(productId, name, description, displayPrice, currency, priceAmount) { }

        public override bool IsValid()
        {
            return ProductId != null && Name != null && Description != null && DisplayPrice != null;
        }
    }
}
