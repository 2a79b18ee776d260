using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls callbacks after a delay in milliseconds of game time. Its owner calls Update once a
/// frame; every callback whose time has come then runs, earliest first (those due at the same
/// time in the order they were scheduled). A delay of zero or less runs on the next Update.
/// </summary>
public class Scheduler
{
	public delegate void ScheduledCallback();

	public delegate void ScheduledProcessCallback(SchedulerProcess process);

	private readonly List<SchedulerProcess> pending = new List<SchedulerProcess>();
	private long nextOrder;

	/// <summary>
	/// Schedules the callback delayMilliseconds from now.
	/// </summary>
	public void OneTimeCallbackRelative(long delayMilliseconds, ScheduledCallback callback)
	{
		Schedule(delayMilliseconds, process => callback());
	}

	/// <summary>
	/// Schedules the callback delayMilliseconds from now; the returned process can be killed
	/// before then, and is passed to the callback.
	/// </summary>
	public SchedulerProcess CancellableOneTimeCallbackRelative(long delayMilliseconds, ScheduledProcessCallback callback)
	{
		return Schedule(delayMilliseconds, callback);
	}

	/// <summary>
	/// Runs the callbacks that are due. Callbacks scheduled while these run wait for a later
	/// Update.
	/// </summary>
	public void Update()
	{
		long now = NowMilliseconds();
		var due = new List<SchedulerProcess>();
		pending.RemoveAll(process =>
		{
			if (process.IsKilled)
			{
				return true;
			}
			if (process.DueTime <= now)
			{
				due.Add(process);
				return true;
			}
			return false;
		});

		due.Sort((a, b) => a.DueTime != b.DueTime ? a.DueTime.CompareTo(b.DueTime) : a.Order.CompareTo(b.Order));
		foreach (var process in due)
		{
			// A callback run earlier in this Update may have killed this one.
			if (!process.IsKilled)
			{
				process.Run();
			}
		}
	}

	private SchedulerProcess Schedule(long delayMilliseconds, ScheduledProcessCallback callback)
	{
		var process = new SchedulerProcess(NowMilliseconds() + delayMilliseconds, nextOrder++, callback);
		pending.Add(process);
		return process;
	}

	private static long NowMilliseconds()
	{
		return (long)(Time.time * 1000.0);
	}
}
