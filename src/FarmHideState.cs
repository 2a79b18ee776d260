using UnityEngine;

/// <summary>
/// A state of an animation chain that hides the target (its renderers) while it runs. It stays
/// until its condition switches to another state; a chain resting in it counts as finished.
/// </summary>
public class FarmHideState : FarmState
{
	public override bool OnEnter(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
		SetVisible(target, false);
		return true;
	}

	public override void OnExit(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
		SetVisible(target, true);
	}

	public override bool IsPlaying(FarmStateParams stateParams, GameObject controller, GameObject target)
	{
		return true;
	}

	private static void SetVisible(GameObject target, bool visible)
	{
		if (target == null)
		{
			return;
		}
		foreach (Renderer renderer in target.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = visible;
		}
	}
}
