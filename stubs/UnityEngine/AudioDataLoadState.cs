// Stands in for the Unity engine's AudioDataLoadState: how far an audio clip's data has loaded.
namespace UnityEngine
{
	public enum AudioDataLoadState
	{
		Loading,
		Loaded
	}
}
