/// <summary>
/// The amount and drop rate of a loot table drop: its expression when it has one, else its plain
/// value.
/// </summary>
public static class LootInfoExtensions
{
	public static int GetAmount(this ProtoFixedLootInfo drop)
	{
		return drop.amountExpression.EvaluateOrDefault(drop.amount);
	}

	public static float GetDropRate(this ProtoBaseRandomLootInfo drop)
	{
		return drop.dropRateExpression.EvaluateOrDefault(drop.dropRate);
	}
}
