/// <summary>
/// A state that runs a network action on entering, and again after a delay each time it fails,
/// until the action moves the machine on or the state is left.
/// </summary>
public abstract class CommonStateRetryNetworkAction<TContext> : CommonStateBase<TContext> where TContext : class
{
	/// <summary>
	/// The wait before a failed action runs again, in milliseconds.
	/// </summary>
	protected const long kRetryDelayMilliseconds = 5000;

	private bool _active;
	private int _attempt;

	protected abstract void ExecuteNetworkAction(System.Action failureCallback);

	protected override void DoEntering()
	{
		_active = true;
		Execute();
	}

	protected override void DoExiting()
	{
		_active = false;
	}

	private void Execute()
	{
		int attempt = ++_attempt;
		ExecuteNetworkAction(() => OnFailure(attempt));
	}

	private void OnFailure(int attempt)
	{
		// Only the latest attempt retries, and only while the state is current.
		if (!_active || attempt != _attempt || SchedulerManager.Instance == null)
		{
			return;
		}
		SchedulerManager.Instance.Scheduler().OneTimeCallbackRelative(kRetryDelayMilliseconds, () =>
		{
			if (_active && attempt == _attempt)
			{
				Execute();
			}
		});
	}
}
