/// <summary>
/// Event board kinds; INVALID is -1, BONUS is 0 and GOAL is 1.
/// </summary>
public enum EventBoardType
{
	INVALID = -1,
	BONUS = 0,
	GOAL
}
