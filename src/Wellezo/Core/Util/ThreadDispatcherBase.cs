using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Forwards callbacks to one thread (usually the engine's main thread), so that work started
	/// elsewhere runs there; also starts delayed calls and heart beats on that thread.
	/// </summary>
#pragma warning disable 618
	public abstract class ThreadDispatcherBase : IThreadDispatcher
#pragma warning restore 618
	{
		/// <summary>
		/// Runs the action on the dispatcher's thread.
		/// </summary>
		public abstract void Invoke(Action action);

		/// <summary>
		/// Runs the action on the dispatcher's thread after the delay, in seconds.
		/// </summary>
		[Obsolete("Replaced by StartTimer(TimeSpan, Action)")]
		public abstract ITimer StartTimer(float delaySeconds, Action action);

		/// <summary>
		/// Runs the action on the dispatcher's thread after the delay.
		/// </summary>
		public abstract ITimer StartTimer(TimeSpan delay, Action action);

		/// <summary>
		/// A heart beat whose event fires regularly on the dispatcher's thread.
		/// </summary>
		public abstract IHeartBeat GenerateHeartBeat();

		/// <summary>
		/// Releases what the dispatcher holds.
		/// </summary>
		public abstract void Dispose();
	}
}
