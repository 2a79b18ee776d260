/*
 * Carries the outcome of a catalog fetch: on success, the product list and the catalog's
 * timestamp; on failure, an error wrapped by the Result base class. The setters are private, so
 * the constructors are the only place these values are set.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
    /// <summary>
    /// Result object for FetchProducts. Contains a collection of catalog products.
    /// </summary>
    public class FetchCatalogProductsResult : Result<FetchCatalogProductsError>
    {
        /// <summary>
        /// Success constructor. It stores the list reference as given, so later changes to the
        /// caller's list show through this result.
        /// </summary>
        public FetchCatalogProductsResult(List<CatalogProduct> catalogProducts, DateTime catalogTimestamp)
        {
            CatalogProducts = catalogProducts;
            CatalogTimestamp = catalogTimestamp;
        }
        /// <summary>
        /// Failure constructor. CatalogProducts stays null and CatalogTimestamp keeps the default
        /// DateTime.
        /// </summary>
        public FetchCatalogProductsResult(FetchCatalogProductsError error, 
                                          string message = null, 
                                          ErrorInfo innerError = null, 
                                          Exception ex = null) :
                                          base(new ErrorInfo<FetchCatalogProductsError>(error, 
                                                                                        message,
                                                                                        innerError,
                                                                                        ex)) 
        {
        }
        public List<CatalogProduct> CatalogProducts { get; private set; }
        public DateTime CatalogTimestamp { get; private set; }
    }
}
