namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// Version constant for the services common package.
    /// </summary>
    public static class PackageInfo
    {
        /// <summary>
        /// Name of the package.
        /// </summary>
        public const string PackageName = "Wellezo.Dravalin.Services.Common";

        /// <summary>
        /// Version of the package.
        /// </summary>
        public const string PackageVersion = "1.1.26";
    }
}
