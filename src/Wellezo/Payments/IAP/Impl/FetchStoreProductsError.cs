/*
 * Store fetch failure codes, negative and stepping by ten from -2210.
 */
namespace Wellezo.Payments.IAP.Impl
{
    public enum FetchStoreProductsError
    {
        EmptyResponse = -2210,
        InvalidResponse = -2220,
        CouldNotReachStore = -2230
    }
}
