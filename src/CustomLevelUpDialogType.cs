/// <summary>
/// Types of custom level up dialogs.
/// </summary>
public enum CustomLevelUpDialogType
{
	/// <summary>
	/// UnlockedItems is 0 and the default dialog type when unset.
	/// </summary>
	UnlockedItems,
	UnlockedFeatures,
	UnlockedContent
}
