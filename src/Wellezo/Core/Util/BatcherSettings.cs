namespace Wellezo.Core.Util
{
	/// <summary>
	/// Settings of a <see cref="Batcher{TJob}"/>.
	/// </summary>
	public class BatcherSettings
	{
		/// <param name="maxQueuedJobs">Jobs kept waiting at most; beyond it the oldest is dropped.</param>
		/// <param name="maxConcurrentBatches">Batches sent at once at most (also the number of batch
		/// slots a track storage cycles through).</param>
		/// <param name="batchDelayMilliseconds">How long the first waiting job waits for others to join
		/// its batch.</param>
		/// <param name="retryDelaySeconds">How long a batch to be retried waits.</param>
		/// <param name="maxRetries">Counted retries of a batch before its jobs are dropped.</param>
		public BatcherSettings(int maxQueuedJobs, int maxConcurrentBatches, int batchDelayMilliseconds, float retryDelaySeconds, int maxRetries)
		{
			MaxQueuedJobs = maxQueuedJobs;
			MaxConcurrentBatches = maxConcurrentBatches;
			BatchDelayMilliseconds = batchDelayMilliseconds;
			RetryDelaySeconds = retryDelaySeconds;
			MaxRetries = maxRetries;
		}

		public int MaxQueuedJobs { get; private set; }

		public int MaxConcurrentBatches { get; private set; }

		public int BatchDelayMilliseconds { get; private set; }

		public float RetryDelaySeconds { get; private set; }

		public int MaxRetries { get; private set; }
	}
}
