/*
 * Graph notification kinds; Unknown is 0, so an unset value reads as Unknown.
 */
namespace Wellezo.Dravalin.Services.Graph
{
    public enum NotificationType
    {
      Unknown,
      LinkCreated,
      LinkRemoved,
      BondCreated,
      BondRemoved,
      InviteReceived,
      InviteCanceled,
      Blocked,
      Presence
    }
}
