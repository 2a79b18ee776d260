using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// The IThreadDispatcher interface is used to forward a callback to the
	/// main engine thread so that create and destroy operations are performed outside of the
	/// run loop thread safely.
	/// 
	/// This is also used to emulate a delayed function call.
	/// </summary>
	[Obsolete ("Use ThreadDispatcherBase instead.")]
	public interface IThreadDispatcher : IDisposable
	{
		/// <summary>
		/// Invoke the specified action on the main (or other dispatched) thread.
		/// </summary>
		void Invoke (Action action);

		/// <summary>
		/// Starts a timer for the specified delay and action.
		/// </summary>
		ITimer StartTimer (float delaySeconds, Action action);

		/// <summary>
		/// Generates a heart beat which fires an event independent of the engine run loop.
		/// </summary>
		IHeartBeat GenerateHeartBeat ();
	}
}
