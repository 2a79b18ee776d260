using System;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// Batched track service interface. The 'back-end' services will will call the important events
    /// and your game code will get those event and can perform logging operations.
    ///
    /// The event should be mostly hooked up already so you only need to important events.
    /// </summary>
    public interface IBatchedTrackService : ITrackService, IDisposable
    {
        /// <summary>
        /// Emitted before a batch has been sent.
        /// </summary>
        event EventHandler<CancelableTrackBatchEventArgs> OnBeforeSend;

        /// <summary>
        /// Emitted after calling DropAllCalls. Provides the collection of TrackCalls that were dropped.
        /// </summary>
        event EventHandler<TrackCallDroppedEventArgs> OnCallDropped;

        /// <summary>
        /// Emitted after a batch has been sent.
        /// </summary>
        event EventHandler<TrackBatchEventArgs> OnAfterSent;

        /// <summary>
        /// Emitted after a TrackCall has been loaded from storage.
        /// </summary>
        event EventHandler<TrackCallEventArgs> OnTrackCallLoaded;

        /// <summary>
        /// Attempts to send a tracking batch right away. May result in multiple calls to the tracking service
        /// if the amount of calls is greater than max batch size.
        /// </summary>
        void SendImmediately();
    }
}
