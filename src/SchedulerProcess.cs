/// <summary>
/// One callback waiting in a <see cref="Scheduler"/>. Killing it before it is due keeps it from
/// running; it runs at most once.
/// </summary>
public class SchedulerProcess
{
	private readonly Scheduler.ScheduledProcessCallback callback;

	public SchedulerProcess(long dueTime, long order, Scheduler.ScheduledProcessCallback callback)
	{
		this.DueTime = dueTime;
		this.Order = order;
		this.callback = callback;
	}

	/// <summary>
	/// When the callback is due, in the scheduler's milliseconds.
	/// </summary>
	public long DueTime { get; private set; }

	/// <summary>
	/// The order it was scheduled in.
	/// </summary>
	public long Order { get; private set; }

	/// <summary>
	/// Whether it was killed or has run.
	/// </summary>
	public bool IsKilled { get; private set; }

	/// <summary>
	/// Keeps the callback from running.
	/// </summary>
	public void Kill()
	{
		IsKilled = true;
	}

	/// <summary>
	/// Runs the callback, once.
	/// </summary>
	public void Run()
	{
		if (IsKilled)
		{
			return;
		}
		IsKilled = true;
		callback(this);
	}
}
