using System;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// The batch id from BeginBatch must be passed back to EndBatch.
    /// </summary>
    public interface IBatchedTrackStorage : IDisposable
    {
        /// <summary>
        /// Called by BatchedTrackService to determine if it should be interacting with this instance of BatchedTrackStorage.
        /// Next call of Store should recreate the tables if they are removed from disk.
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// An event that will be called when a number of track calls have been loaded when the storage was initialized.
        /// </summary>
        event EventHandler<TrackCallEventArgs> OnTrackCallsLoaded;

        /// <summary>
        /// Initialize storage.
        /// Shouldn't error if it is already initialized.
        /// </summary>
        void Init();

        /// <summary>
        /// Store a track call.
        /// </summary>
        /// <param name="trackCall">Track call.</param>
        void Store(ITrackCall trackCall);

        /// <summary>
        /// Begins a batch, generates and returns a batch ID.
        /// </summary>
        /// <returns></returns>
        int BeginBatch();

        /// <summary>
        /// Ends a batch.
        /// </summary>
        /// <param name="batchId">Batch ID.</param>
        void EndBatch(int batchId);
    }
}
