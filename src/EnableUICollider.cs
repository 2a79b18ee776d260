using UnityEngine;

/// <summary>
/// Turns the collider of a named interface object on or off, so taps reach it or pass it by.
/// </summary>
public static class EnableUICollider
{
	public static void SetUICollider(string gameObjectName, bool enable)
	{
		GameObject target = GameObject.Find(gameObjectName);
		if (target == null)
		{
			return;
		}
		Collider collider = target.GetComponent<Collider>();
		if (collider != null)
		{
			collider.enabled = enable;
		}
	}
}
