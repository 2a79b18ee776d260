namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// A name and version constant for the IAP package, kept apart from the services PackageInfo
    /// classes of the same name.
    /// </summary>
    public static class PackageInfo
    {
        /// <summary>
        /// Name of the package.
        /// </summary>
        public const string PackageName = "Wellezo.Payments.IAP";

        /// <summary>
        /// Version of the package.
        /// </summary>
        public const string PackageVersion = "1.13.1";
    }
}
