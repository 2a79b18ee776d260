namespace Wellezo.Dravalin.Services.Graph
{
    public static class PackageInfo
    {
        /// <summary>
        /// Name of the package.
        /// </summary>
        public const string PackageName = "Wellezo.Dravalin.Services.Graph";

        /// <summary>
        /// Version of the package.
        /// </summary>
        public const string PackageVersion = "1.0.0";
    }
}
