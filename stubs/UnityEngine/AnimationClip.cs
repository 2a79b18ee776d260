// Stands in for the Unity engine's AnimationClip: a named animation of a given length (in
// seconds) and wrap mode. No pose is held or applied.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip()
		{
			name = "";
		}

		public float length { get; set; }

		internal WrapMode wrapMode { get; set; }
	}
}
