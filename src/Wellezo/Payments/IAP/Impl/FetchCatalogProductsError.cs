/*
 * Catalog fetch failure codes, negative and stepping by ten from -2100.
 */
namespace Wellezo.Payments.IAP.Impl
{
    public enum FetchCatalogProductsError
    {
        RequestFailed = -2100,
        EmptyResponse = -2110,
        InvalidResponse = -2120,
        InvalidDigest = -2130,
        NoProducts = -2140
    }
}
