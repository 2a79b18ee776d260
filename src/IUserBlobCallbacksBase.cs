/// <summary>
/// Child scripts various methods to be invoked at different times
/// by network callbacks.  This is the abstract method for all the methods
/// that do not have an effect on how the game is loaded.
/// </summary>
public interface IUserBlobCallbacksBase
{
	/// <summary>
	/// Called at the begining of the loading process.
	/// </summary>
	void Awake();
}
