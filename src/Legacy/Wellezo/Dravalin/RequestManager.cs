namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// Base of the service clients whose calls report how they ended through their callbacks.
	/// </summary>
	public abstract class RequestManager
	{
		/// <summary>
		/// How a call ended: Ok (also named Success) when the server answered with success,
		/// MethodFail when it answered with a failure, NetworkFail when no answer came.
		/// </summary>
		public enum Result
		{
			Ok,
			Success = Ok,
			MethodFail,
			NetworkFail
		}
	}
}
