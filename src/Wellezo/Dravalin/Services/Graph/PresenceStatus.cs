/*
 * Presence values; Unknown is 0, so it is the default.
 */
namespace Wellezo.Dravalin.Services.Graph
{
    public enum PresenceStatus
    {
      Unknown,
      Offline,
      Online
    }
}
