/*
 * Deprecated wrapper for the outcome of initialization, carrying the product fetch result that
 * came with it. The success constructor keeps only that result.
 */
using System;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Initialization result.
    /// </summary>
    [Obsolete("InitializationResult is deprecated.  Initialization is now automatic.")]
    public class InitializationResult : Result<InitializationError>
    {
        public InitializationResult(FetchProductsResult fetchProductsResult)
        {
            FetchProductsResult = fetchProductsResult;
        }

        /// <summary>
        /// Records the InitializationError in the base result but can still attach a fetch result,
        /// which may be partial or null.
        /// </summary>
        public InitializationResult(InitializationError error, FetchProductsResult fetchProductsResult = null)
            : base(new ErrorInfo<InitializationError>(error))
        {
            FetchProductsResult = fetchProductsResult;
        }

        public FetchProductsResult FetchProductsResult { get; private set; }
    }
}
