/// <summary>
/// Queries whether the grid cell at x, y is an expansion, and whether it is purchased.
/// </summary>
public interface IExpansionManager
{
	bool IsPurchased(int x, int y);
	bool IsExpansion(int x, int y);
}
