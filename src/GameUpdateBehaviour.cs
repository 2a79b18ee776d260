using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shared updater: components register an update method instead of having their own Update,
/// and the one GameUpdateBehaviour in the scene calls every registered method once a frame, in the
/// order they registered. Registration is static, so it outlives a component's enabled state.
/// </summary>
public class GameUpdateBehaviour : MonoBehaviour
{
	private static List<Action> _updates = new List<Action>();

	public static void RegisterForUpdate(Action update)
	{
		if (!_updates.Contains(update))
		{
			_updates.Add(update);
		}
	}

	public static void UnRegisterForUpdate(Action update)
	{
		_updates.Remove(update);
	}

	/// <summary>
	/// Runs over a copy, so an update may register or unregister while it runs.
	/// </summary>
	private void Update()
	{
		foreach (Action update in _updates.ToArray())
		{
			update();
		}
	}
}
