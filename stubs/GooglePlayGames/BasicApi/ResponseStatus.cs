// Stands in for ResponseStatus of the Google Play Games plugin for Unity.
namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// How a Play Games request ended.
	/// </summary>
	public enum ResponseStatus
	{
		Success = 1,
		NotAuthorized = -3,
		InternalError = -2
	}
}
