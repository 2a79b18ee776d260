/*
 * Direction selector with values All, Incoming and Outgoing; All is the default.
 */
namespace Wellezo.Dravalin.Services.Graph
{
    public enum Direction
    {
      All,
      Incoming,
      Outgoing
    }
}
