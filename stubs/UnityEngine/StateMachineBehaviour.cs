// Stands in for the Unity engine's StateMachineBehaviour: a script an Animator's state machine
// calls as its states are entered and left.
namespace UnityEngine
{
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
