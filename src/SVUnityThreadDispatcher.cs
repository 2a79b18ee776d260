using UnityEngine;

/// <summary>
/// The object that runs work handed over from other threads on the game's main thread. Initialize
/// creates it once, on the main thread, and keeps it across scene loads.
/// </summary>
public sealed class SVUnityThreadDispatcher : MonoBehaviour
{
	static SVUnityThreadDispatcher _instance;

	public static void Initialize()
	{
		if (_instance != null)
		{
			return;
		}
		GameObject host = new GameObject("SVUnityThreadDispatcher");
		DontDestroyOnLoad(host);
		_instance = host.AddComponent<SVUnityThreadDispatcher>();
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
