/*
 * Constant name and version string identifying the custom coroutines package.
 */
namespace Wellezo.Core.CustomCoroutines
{
	public static class PackageInfo
	{
		public const string PackageName = "Wellezo.Core.CustomCoroutines";

		public const string PackageVersion = "1.1.9";
	}
}
