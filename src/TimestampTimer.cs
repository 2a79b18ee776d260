using System;

/// <summary>
/// Calls back once when a Unix time (seconds) is reached. The time is checked by the game's
/// scheduler; long.MaxValue means no time is set, and setting a new time replaces the old one.
/// </summary>
public class TimestampTimer
{
	private long _timestamp = long.MaxValue;
	private Action<TimestampTimer> _callback;
	private SchedulerProcess _process;

	/// <summary>
	/// What runs when the time is reached.
	/// </summary>
	public void SetCallback(Action<TimestampTimer> callback)
	{
		_callback = callback;
	}

	/// <summary>
	/// The time set; long.MaxValue when none.
	/// </summary>
	public long GetTimestamp()
	{
		return _timestamp;
	}

	/// <summary>
	/// True while a time is set that has not been reached.
	/// </summary>
	public bool IsActive()
	{
		return _timestamp != long.MaxValue && SVTime.CurrentUnix() < _timestamp;
	}

	/// <summary>
	/// Sets the time to call back at (long.MaxValue: none). A time already passed calls back at the
	/// next frame.
	/// </summary>
	public void SetTimestamp(long timestamp)
	{
		if (_process != null)
		{
			_process.Kill();
			_process = null;
		}
		_timestamp = timestamp;
		if (timestamp == long.MaxValue || SchedulerManager.Instance == null)
		{
			return;
		}
		long delayMilliseconds = Math.Max(0L, (timestamp - SVTime.CurrentUnix()) * 1000L);
		_process = SchedulerManager.Instance.Scheduler().CancellableOneTimeCallbackRelative(delayMilliseconds, OnDue);
	}

	private void OnDue(SchedulerProcess process)
	{
		if (process != _process)
		{
			return;
		}
		_process = null;
		// Game time and wall time can drift apart; the callback waits for the wall time.
		if (SVTime.CurrentUnix() < _timestamp)
		{
			SetTimestamp(_timestamp);
			return;
		}
		if (_callback != null)
		{
			_callback(this);
		}
	}
}
