// Stands in for the Unity engine's IAchievement (social platforms): a player's progress on one
// achievement of the platform's social service.
namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }

		double percentCompleted { get; }
	}
}
