/// <summary>
/// Construction settings for multi-stage buildings: unlock level, construction time, acceleration
/// cash cost and loot.
/// </summary>
public interface IProtoMultiStageBuilding
{
	int levelUnlock
	{
		get;
		set;
	}
	
	int constructionTimeSeconds
	{
		get;
		set;
	}
	
	int constructionAccelerationCashCost
	{
		get;
		set;
	}
	
	string constructionLoot
	{
		get;
		set;
	}
}
