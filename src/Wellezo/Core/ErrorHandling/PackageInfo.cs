/*
 * Constant name and version string identifying the error handling package.
 */
namespace Wellezo.Core.ErrorHandling
{
	public static class PackageInfo
	{
		public const string PackageName = "Wellezo.Core.ErrorHandling";
		public const string PackageVersion = "0.3.0";
	}
}
