/// <summary>
/// League tiers run from Bronze at 0 to Diamond at 4; None is -1, so the default is Bronze.
/// </summary>
public enum LeagueCategory
{
	Bronze = 0,
	Silver = 1,
	Gold = 2,
	Ruby = 3,
	Diamond = 4,
	None = -1
}
