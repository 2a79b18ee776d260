namespace Wellezo.Metrics.Analytics
{
	/// <summary>
	/// Describes the possible state of a particular code flow or screen.
	/// </summary>
	public enum CodeZaldeLin
	{
		/// <summary>
		/// Success means all the steps necessary to complete a code flow were 
		/// met.
		/// </summary>
		Success,
		
		/// <summary>
		/// Failure means not all the steps necessary to complete a code flow 
		/// were met.
		/// </summary>
		Failure,
		
		/// <summary>
		/// Missing means that the system doesn't know whether or not a code flow
		/// succeeded or not.
		/// </summary>
		Missing
	}
}
