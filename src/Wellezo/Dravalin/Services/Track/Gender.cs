/*
 * Gender values; Unknown is last, so default(Gender) is Male.
 */
namespace Wellezo.Dravalin.Services.Track
{
    public enum Gender
    {
      Male,
      Female,
      Unknown
    }
}
