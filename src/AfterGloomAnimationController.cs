using UnityEngine;

/// <summary>
/// Component to manage controlling our animations based off the pollution state.
/// </summary>
public class AfterGloomAnimationController : MonoBehaviour, IPollutableEntity
{
	public GameObject root = null; // if null assume gameObject is root
	
	private void Start()
	{
		PollutableEntityManager pm = PollutableEntityManager.Instance;
		if (pm == null)
		{
			return;
		}
		// Registers the root when one is set, so the manager tracks the whole object rather than
		// this child.
		pm.Register(root != null ? root : gameObject, this);
		
		// lastly, disable ourselves to make sure nothing timing causes us to initial to non-Polluted state 
		enabled = false;
	}

	#region Polluted functionality

	public void SetPolluted(bool polluted)
	{
		AnimationRandomizer randomizer = GetComponent<AnimationRandomizer>();
		Animation anim = GetComponent<Animation>();

		if (randomizer != null)
		{
			// Polluted freezes both the randomizer and the animation; clean re-enables them.
			randomizer.enabled = !polluted;
		}

		if (anim != null)
		{
			anim.enabled = !polluted;
		}
	}

	#endregion

}
