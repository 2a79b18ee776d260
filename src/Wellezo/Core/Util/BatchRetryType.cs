namespace Wellezo.Core.Util
{
	/// <summary>
	/// FINAL. Retries will be handled by the Net API tier and we want to keep those
	/// retries separate from other actions invoked by RunJob(), so we're adding a new
	/// "callback with retry info" and "batch retry delegate". This enum specifies
	/// which type of retry we should perform (or none).
	/// </summary>
	public enum BatchRetryType
	{
		/// <summary>
		/// None is zero, so an unset value means no retry, which matches the documented default.
		/// </summary>
		None,
		CountedRetry,
		UncountedRetry
	}
}
