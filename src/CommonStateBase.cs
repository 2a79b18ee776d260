using Solid.State;

/// <summary>
/// A state of a SolidMachine whose context is TContext (the machine itself when it was built
/// without a context): the context is kept for the state, and entering and exiting call
/// DoEntering and DoExiting.
/// </summary>
public abstract class CommonStateBase<TContext> : ISolidState where TContext : class
{
	protected TContext _context;

	public void EnteringFromStorage(object context)
	{
		_context = context as TContext;
		DoEnteringFromStorage();
	}

	public void Entering(object context)
	{
		_context = context as TContext;
		DoEntering();
	}

	public void Exiting(object context)
	{
		_context = context as TContext;
		DoExiting();
	}

	/// <summary>
	/// Entering from stored data enters the state as usual unless a state does its own.
	/// </summary>
	protected virtual void DoEnteringFromStorage()
	{
		DoEntering();
	}

	protected virtual void DoEntering()
	{
	}

	protected virtual void DoExiting()
	{
	}
}
