namespace Wellezo.Dravalin.Services.Log
{
    /// <summary>
    /// Version constant for the log service package.
    /// </summary>
    public static class PackageInfo
    {
        /// <summary>
        /// Name of the package.
        /// </summary>
        public const string PackageName = "Wellezo.Dravalin.Services.Log";

        /// <summary>
        /// Version of the package.
        /// </summary>
        public const string PackageVersion = "1.0.8";
    }
}
