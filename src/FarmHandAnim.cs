/// <summary>
/// Farm hand animation ids: IDLE is 0, BALANCE_ON_FINGER is 1 and READY_EXPLORE is 2.
/// </summary>
public enum FarmHandAnim
{
	IDLE=0,
	BALANCE_ON_FINGER
	,READY_EXPLORE
}
