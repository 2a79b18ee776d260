namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Package info for this package.
	/// </summary>
	public static class PackageInfo
	{
		/// <summary>
		/// The name of the package.
		/// </summary>
		public const string PackageName = "Wellezo.Core.ZLogger";

		/// <summary>
		/// The version of the package.
		/// </summary>
		public const string PackageVersion = "1.1.13";
	}
}
