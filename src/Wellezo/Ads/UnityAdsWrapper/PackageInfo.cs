/*
 * Constant name and version string identifying the ads wrapper package.
 */
namespace Wellezo.Ads.UnityAdsWrapper
{
	public static class PackageInfo
	{
		public const string PackageName = "Wellezo.Ads.UnityAdsWrapper";

		public const string PackageVersion = "0.4.0";
	}
}
