/// <summary>
/// Forager states in declared order, from ReadyToHire at 0 through Cooldown at 6.
/// </summary>
public enum HirableForagerState
{
		ReadyToHire,
		ReadyToSearch,
		Searching,
		SearchComplete,
		Gathering,
		GatherComplete,
		Cooldown
}
