/*
 * Link kinds; Follow is 0, so default(LinkType) is Follow.
 */
namespace Wellezo.Dravalin.Services.Graph
{
    public enum LinkType
    {
      Follow,
      Likes,
      Knows,
      Contact
    }
}
