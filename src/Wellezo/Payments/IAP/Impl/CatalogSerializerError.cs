namespace Wellezo.Payments.IAP.Impl
{
    /// <summary>
    /// An enum to represent errors in CatalogSerializer
    /// </summary>
    public enum CatalogSerializerError
    {
        /// <summary>
        /// Unknown error
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// There weren't any cached product records in the database
        /// </summary>
        NoCacheFound = -2
    }
}
