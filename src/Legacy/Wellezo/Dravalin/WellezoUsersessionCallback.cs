/*
 * Delegate signature that takes a WellezoUsersession and an error message string.
 */
namespace Legacy.Wellezo.Dravalin
{
    public delegate void WellezoUsersessionCallback(WellezoUsersession session, string errorMessage);
}
