/// <summary>
/// Loot table proto exposing settable icon and prefab names.
/// </summary>
public interface IProtoLootTable
{
	string icon
	{
		get;
		set;
	}

	string prefab
	{
		get;
		set;
	}
}
