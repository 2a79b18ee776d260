// Stands in for the Unity engine's ISocialPlatform (social platforms): a social service that
// Social hands its calls to once it is the active one.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}
}
