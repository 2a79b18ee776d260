/*
 * Defines the catalog-source contract: subclasses fetch products asynchronously and must override
 * the two-argument ParseProducts, because the base version throws NotImplementedException.
 */
using System;
using System.Threading.Tasks;
using Wellezo.Core.Net;

namespace Wellezo.Payments.IAP.Impl
{
    public abstract class CatalogServiceBase
    {
        public abstract Task<FetchCatalogProductsResult> FetchProducts();

        public virtual FetchCatalogProductsResult ParseProducts(string strResponse)
        {
            // Passes a null WebResult, so overrides must accept result being null.
            return ParseProducts(strResponse, null);
        }

        public virtual FetchCatalogProductsResult ParseProducts(string strResponse, Wellezo.Core.Net.WebResult result)
        {
            throw new NotImplementedException("ParseProducts is not implemented in the base class.  " +
            "Please make sure your implementation provides this function.");
        }
    }
}
