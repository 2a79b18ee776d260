/// <summary>
/// Single-method contract for clearing an obstacle.
/// </summary>
public interface GloomVacuumDelegate
{
	void ClearObstacle();
}
