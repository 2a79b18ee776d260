/// <summary>
/// Proto exposing a settable spawn name.
/// </summary>
public interface IProtoSpawner
{
	string spawnName
	{
		get;
		set;
	}
}
