/*
 * Invite states; Unknown is 0, so it is the default.
 */
namespace Wellezo.Dravalin.Services.Graph
{
    public enum InviteState
    {
      Unknown,
      Created,
      Pending,
      Bonded,
      Complete,
      Blocked
    }
}
