namespace Wellezo.Ads.UnityAdsWrapper
{
	/// <summary>
	/// Was the video completed, skipped, or an error occured when
	/// playing an ad (forwarded from Unity Ads)
	/// </summary>
	public enum ShowResult
	{
		/// <summary>
		/// The ad failed for some reason.
		/// </summary>
		Failed, 

		/// <summary>
		/// The ad playback was skipped.
		/// </summary>
		Skipped, 

		/// <summary>
		/// Finished successfully.
		/// 
		/// See the docs for <see cref="Monetization.FinishState"/> to see 
		/// what this means for your business.
		/// </summary>
		Finished 
	}
}
