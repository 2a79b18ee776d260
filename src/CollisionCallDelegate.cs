using UnityEngine;

/// <summary>
/// Calls its owner's method when something enters its trigger area (a reward collected by
/// sweeping over it).
/// </summary>
public class CollisionCallDelegate : MonoBehaviour
{
	public delegate void OnActivate(CollisionCallDelegate dispatchingComponent);

	public OnActivate OnActivateMethod = null;

	private void OnTriggerEnter(Collider other)
	{
		if (OnActivateMethod != null)
		{
			OnActivateMethod(this);
		}
	}
}
