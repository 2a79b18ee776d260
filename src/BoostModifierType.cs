/// <summary>
/// Boost modifier kinds; Invalid is -1, so EventPoints is 0 and each later member counts up by one,
/// ending with InstantFinish at 16.
/// </summary>
public enum BoostModifierType
{
	Invalid = -1,
	EventPoints,
	LootTable_DropAmount,
	LootTable_AddRandomDrop,
	LootTable_BonusHeroDropRate,
	BonusSellCoins,
	GrowTime,
	CraftingFrenzy,	// The likelihood to double yields on crafting
	Ruin_WaitTime,
	HelpingHand_IntervalTime,
	LootTableGroup_DropMultiplier,
	Doobers,
	ResourceOverflowAction,
	SpawnHero,
	OrderboardOfferBonus,
	SocialDailySpinsBonus,
	AsymPartDrop,
	InstantFinish
}
