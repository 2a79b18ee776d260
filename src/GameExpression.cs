/// <summary>
/// Game conditions that views bind to.
/// </summary>
public static class GameExpression
{
	/// <summary>
	/// True once the player's level reaches the unlock level of elbow grease (the item that speeds
	/// up a crafting job).
	/// </summary>
	public static bool isElbowGreaseUnlocked()
	{
		ProtoInventoryItem elbowGrease = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>("elbowgrease");
		if (elbowGrease == null || SVLevelManager.Instance == null)
		{
			return false;
		}
		return SVLevelManager.Instance.Level >= elbowGrease.levelUnlock;
	}
}
