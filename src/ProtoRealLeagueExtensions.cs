/*
 * Extension methods turn a ProtoRealLeague into display text by building "Dialogs" keys for
 * ZLoc.T2. GetLeagueName joins the category and level text when the level is above zero, and
 * otherwise uses the category text alone.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;

public static class ProtoRealLeagueExtensions
{
    public static string GetLeagueCategory(this ProtoRealLeague league)
    {
        // The enum value is shifted by one to form the key suffix, so a category whose value is 0
        // produces the key ending in "_1".
        int category = (int)league.leagueCategory + 1;
        string categoryId = "WeeklyChallenge_League_Category_" + category;
        return (ZLoc.T2("Dialogs", categoryId));
    }

    public static string GetLeagueNumber(this ProtoRealLeague league)
    {
        if (league.leagueLevel > 0)
        {
            return (ZLoc.T2("Dialogs", "WeeklyChallenge_League_Level" + league.leagueLevel));
        }
        return string.Empty;
    }

    public static string GetLeagueName(this ProtoRealLeague league)
    {
        if (league.leagueLevel > 0)
        {
            return (ZLoc.T2("Dialogs", "WeeklyChallenge_League_Name", "category", GetLeagueCategory(league), "level", GetLeagueNumber(league)));
        }
        else
        {
            return GetLeagueCategory(league);
        }
    }

    public static bool IsDiamondLeague(this ProtoRealLeague league)
    {
        // Only level 0 counts here; GetLeagueNumber and GetLeagueName treat that same level as
        // having no level text.
        return league.leagueLevel == 0;
    }
}
