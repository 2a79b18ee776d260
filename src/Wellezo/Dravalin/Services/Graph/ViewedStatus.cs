/*
 * Viewed-state filter; All is 0, so it is the default.
 */
namespace Wellezo.Dravalin.Services.Graph
{
    public enum ViewedStatus
    {
      All,
      Viewed,
      Unviewed
    }
}
