using UnityEngine;

/// <summary>
/// Turns every behaviour, renderer and collider of an object and its children off or on, so an
/// object stops running, drawing and taking touches while it waits (a building under
/// construction, an item being placed) and comes back as it was.
/// </summary>
public static class SVComponentUtil
{
	public static void EnableAllComponents(this GameObject go)
	{
		SetAllComponents(go, true);
	}

	public static void DisableAllComponents(GameObject go)
	{
		SetAllComponents(go, false);
	}

	private static void SetAllComponents(GameObject go, bool enabled)
	{
		if (go == null)
		{
			return;
		}
		foreach (Behaviour behaviour in go.GetComponentsInChildren<Behaviour>(true))
		{
			behaviour.enabled = enabled;
		}
		foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = enabled;
		}
		foreach (Collider collider in go.GetComponentsInChildren<Collider>(true))
		{
			collider.enabled = enabled;
		}
	}
}
