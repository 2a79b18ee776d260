namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Why the batched track service dropped a call without sending it.
	/// </summary>
	public enum TrackCallDroppedCause
	{
		ServiceDisposed,
		CallsQueuedMaxFloodControl,
		CallsSentMaxFloodControl,
		BatchesSentMaxFloodControl,
		MaxRetriesReached,
		QueueSizeExceeded,
		Canceled
	}
}
