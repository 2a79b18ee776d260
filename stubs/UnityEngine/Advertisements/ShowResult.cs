// Stands in for the Unity Ads service's ShowResult: how showing an ad ended.
namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}
}
