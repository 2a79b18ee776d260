using System;

namespace Wellezo.Dravalin.Services.Track {
    /// <summary>
    /// This class contains both regular track service and batched track service.
    /// Through this class, client can access any of these services
    /// and disposes them when the game is destroyed.
    /// </summary>
    public abstract class TrackPackageBase : ITrackPackage, IDisposable {
        /// <summary>
        /// get the regular track service.
        /// </summary>
        public abstract TrackServiceBase Service { get; }

        /// <summary>
        /// Get the batch track service.
        /// </summary>
        public abstract BatchedTrackServiceBase BatchedService { get; }

        /// <summary>
        /// Destroyer.
        /// </summary>
        public abstract void Dispose();
    }
}
