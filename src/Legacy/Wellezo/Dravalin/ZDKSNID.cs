/*
 * Network identifiers with explicit values; Google and GooglePlay both equal 21, so they compare
 * equal.
 */
namespace Legacy.Wellezo.Dravalin
{
    public enum ZDKSNID
    {
        Facebook = 1,
        Twitter = 13,
        Wellezo = 18,
        Google = 21,
        Anonymous = 24,
        WellezoWithFriends = 104,
        GameCenter = 36,
        GooglePlay = 21,
        GoogleGames = 39
    }
}
