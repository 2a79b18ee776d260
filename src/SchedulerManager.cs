using UnityEngine;

/// <summary>
/// Holds the game's scheduler, where timed callbacks are queued (in milliseconds from now), and
/// runs the due ones every frame.
/// </summary>
public sealed class SchedulerManager : MonoBehaviour
{
	public static SchedulerManager Instance { get; private set; }

	global::Scheduler _scheduler;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
		if (_scheduler != null)
		{
			_scheduler.Update();
		}
	}

	/// <summary>
	/// The game's scheduler, made on first use.
	/// </summary>
	public global::Scheduler Scheduler()
	{
		if (_scheduler == null)
		{
			_scheduler = new global::Scheduler();
		}
		return _scheduler;
	}
}
