using UnityEngine;

/// <summary>
/// The event board in the world: the camera pans to it, and it opens the event board dialog.
/// </summary>
public class EventBoard : MonoBehaviour
{
	public static EventBoard Instance;

	public void Awake()
	{
		Instance = this;
	}

	public void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void SpawnDialog()
	{
		if (EventBoardManager.Instance != null)
		{
			EventBoardManager.Instance.OpenEventBoardDialog();
		}
	}
}
