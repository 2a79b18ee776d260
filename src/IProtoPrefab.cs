/// <summary>
/// Proto exposing a settable prefab name.
/// </summary>
public interface IProtoPrefab
{
	string prefab
	{
		get;
		set;
	}
}
