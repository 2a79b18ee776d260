using System;
using UnityEngine;

/// <summary>
/// The window PickWindowManager opens over a world object. DismissAction closes it; whoever must
/// know of the close adds to it.
/// </summary>
public class PickWindow : MonoBehaviour
{
	public Action DismissAction;

	void Awake()
	{
		DismissAction = Close;
	}

	private void Close()
	{
		if (PickWindowManager.Instance != null && PickWindowManager.Instance.currentWindow() == this)
		{
			PickWindowManager.Instance.ShutdownPickWindow();
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
