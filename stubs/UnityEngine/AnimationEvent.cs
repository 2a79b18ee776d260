// Stands in for the Unity engine's AnimationEvent: the values an animation clip passes to the
// function it calls at a moment of the clip.
namespace UnityEngine
{
	public class AnimationEvent
	{
		public int intParameter { get; set; }

		public string stringParameter { get; set; }
	}
}
