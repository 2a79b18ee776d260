// Stands in for the Unity engine's AudioClip: a sound of a given length (in seconds). No samples
// are held; a clip is loaded as soon as it exists.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip()
		{
			name = "";
		}

		internal float length { get; set; }

		public AudioDataLoadState loadState
		{
			get { return AudioDataLoadState.Loaded; }
		}
	}
}
