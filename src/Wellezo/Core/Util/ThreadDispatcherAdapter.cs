using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Lets an old <see cref="IThreadDispatcher"/> serve where a <see cref="ThreadDispatcherBase"/>
	/// is expected; every call goes to the wrapped dispatcher.
	/// </summary>
#pragma warning disable 618
	public class ThreadDispatcherAdapter : ThreadDispatcherBase
	{
		private readonly IThreadDispatcher dispatcher;

		public ThreadDispatcherAdapter(IThreadDispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public override void Invoke(Action action)
		{
			dispatcher.Invoke(action);
		}

		[Obsolete("Replaced by StartTimer(TimeSpan, Action)")]
		public override ITimer StartTimer(float delaySeconds, Action action)
		{
			return dispatcher.StartTimer(delaySeconds, action);
		}

		public override ITimer StartTimer(TimeSpan delay, Action action)
		{
			return dispatcher.StartTimer((float)delay.TotalSeconds, action);
		}

		public override IHeartBeat GenerateHeartBeat()
		{
			return dispatcher.GenerateHeartBeat();
		}

		public override void Dispose()
		{
			dispatcher.Dispose();
		}
	}
#pragma warning restore 618
}
