// Stands in for the Unity engine's RuntimeAnimatorController: the state machine an Animator runs;
// here the clips it uses.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public RuntimeAnimatorController()
		{
			animationClips = new AnimationClip[0];
		}

		public AnimationClip[] animationClips { get; set; }
	}
}
