namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// Interface for track call object.
    /// </summary>
    public interface ITrackCall
    {
      /// <summary>
      /// Gets the type name for this track call. This will be the name of the table (if using SQLite)
      /// and the 'track_type' URL for the Track service.
      /// </summary>
      /// <value>The type.</value>
      string TrackType { get; }

      /// <summary>
      /// Serializes this instance for storage (if using SQLite).
      /// </summary>
      /// <returns>The data.</returns>
      string SerializeData();
    }
}
