/*
 * Three invite statuses with implicit values: OPEN is 0, CLOSED 1 and SECRET 2.
 */
namespace Legacy.Wellezo.Dravalin.GuildsModelV2
{
	public enum GuildInviteStatus
	{
		OPEN,
		CLOSED,
		SECRET
	}
}
