namespace Wellezo.Core.Util
{
	/// <summary>
	/// An enum that explains why a job has been dropped due to the job queue limits
	/// that we have in place. This is used by the Nightbird client to understand why
	/// cartman is telling the client that it is missing some cellblocks.
	/// </summary>
	public enum JobDroppedCause
	{
		/// <summary>
		/// The implicit values are 0, 1 and 2, so an unset field reads QueueSizeExceeded.
		/// </summary>
		QueueSizeExceeded, //the job queue's size was exceeded and this job was evicted
		MaxRetriesReached, //the job queue's maximum retries under the 'drop-limits model' was met
		Canceled
	}
}
