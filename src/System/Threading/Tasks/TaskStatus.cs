namespace System.Threading.Tasks
{
	/// <summary>
	/// The lifecycle states of a task.
	/// </summary>
	public enum TaskStatus
	{
		/// <summary>
		/// Numbered alphabetically, unlike the .NET TaskStatus, so never convert between the two by
		/// integer.
		/// </summary>
		Canceled = 0,
		Created = 1,
		Faulted = 2,
		RanToCompletion = 3,
		Running = 4,
		WaitingForActivation = 5,
		WaitingForChildrenToComplete = 6,
		WaitingToRun = 7
	}
}
