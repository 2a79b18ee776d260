using UnityEngine;

/// <summary>
/// Physics helpers.
/// </summary>
public static class SVPhysicsHelper
{
	/// <summary>
	/// Adds a collider of this kind to the object; the caller sizes it. isTrigger tells whether it
	/// only detects (the engine here keeps no trigger flag: colliders only answer taps).
	/// </summary>
	public static T AddCollider<T>(GameObject go, bool isTrigger = false) where T : Collider
	{
		return go.AddComponent<T>();
	}
}
