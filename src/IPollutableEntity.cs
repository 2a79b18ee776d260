/// <summary>
/// Entity whose polluted state can be switched on or off.
/// </summary>
public interface IPollutableEntity
{
	void SetPolluted(bool polluted);
}
