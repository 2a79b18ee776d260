/*
 * Holds configuration for batched track sending: batcher settings for normal and high priority,
 * plus flood limits counted as batches sent, calls sent and calls queued, and a flood time in
 * milliseconds.
 */
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
    public class BatchedTrackSettings
    {
        /// <summary>
        /// Every argument is optional and defaults to null or zero. All properties keep public
        /// setters, so values can still change after construction.
        /// </summary>
        public BatchedTrackSettings(
            BatcherSettings normalPrioritySettings = null,
            BatcherSettings highPrioritySettings = null,
            int maxBatchesSentBeforeFlood = 0,
            int maxCallsSentBeforeFlood = 0,
            int maxCallsQueuedBeforeFlood = 0,
            int floodTimeInMilliseconds = 0)
        {
            NormalPrioritySettings = normalPrioritySettings;
            HighPrioritySettings = highPrioritySettings;
            MaxBatchesSentBeforeFlood = maxBatchesSentBeforeFlood;
            MaxCallsSentBeforeFlood = maxCallsSentBeforeFlood;
            MaxCallsQueuedBeforeFlood = maxCallsQueuedBeforeFlood;
            FloodTimeInMilliseconds = floodTimeInMilliseconds;
        }

        public BatcherSettings NormalPrioritySettings { get; set; }
        public BatcherSettings HighPrioritySettings { get; set; }

        public int MaxBatchesSentBeforeFlood { get; set; }
        public int MaxCallsSentBeforeFlood { get; set; }
        public int MaxCallsQueuedBeforeFlood { get; set; }
        public int FloodTimeInMilliseconds { get; set; }
    }
}
