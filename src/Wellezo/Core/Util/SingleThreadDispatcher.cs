using System;
using System.Collections.Generic;
using System.Threading;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Runs the actions given to it one after another, in order, on a thread of its own (for
	/// example file work kept off the main thread). The queue holds at most maxQueueSize actions;
	/// when full, the oldest waiting action is dropped. Dispose stops taking actions; the ones
	/// already queued still run, and WaitToFinish waits for them.
	/// </summary>
	public class SingleThreadDispatcher : ThreadDispatcherBase
	{
		private readonly object lockObj = new object();
		private readonly Queue<Action> queue = new Queue<Action>();
		private readonly int maxQueueSize;
		private readonly Thread thread;
		private bool disposed;

		public SingleThreadDispatcher(int maxQueueSize)
		{
			this.maxQueueSize = maxQueueSize;
			thread = new Thread(Run);
			thread.IsBackground = true;
			thread.Name = "SingleThreadDispatcher";
			thread.Start();
		}

		public override void Invoke(Action action)
		{
			lock (lockObj)
			{
				if (disposed)
				{
					return;
				}
				if (queue.Count >= maxQueueSize)
				{
					queue.Dequeue();
				}
				queue.Enqueue(action);
				Monitor.PulseAll(lockObj);
			}
		}

		[Obsolete("Replaced by StartTimer(TimeSpan, Action)")]
		public override ITimer StartTimer(float delaySeconds, Action action)
		{
			return StartTimer(TimeSpan.FromSeconds(delaySeconds), action);
		}

		public override ITimer StartTimer(TimeSpan delay, Action action)
		{
			return new DispatchedTimer(this, delay, action);
		}

		public override IHeartBeat GenerateHeartBeat()
		{
			return new DispatchedHeartBeat(this, TimeSpan.FromSeconds(1));
		}

		public override void Dispose()
		{
			lock (lockObj)
			{
				disposed = true;
				Monitor.PulseAll(lockObj);
			}
		}

		/// <summary>
		/// Blocks until every queued action has run after Dispose.
		/// </summary>
		public void WaitToFinish()
		{
			if (Thread.CurrentThread != thread)
			{
				thread.Join();
			}
		}

		private void Run()
		{
			while (true)
			{
				Action action;
				lock (lockObj)
				{
					while (queue.Count == 0 && !disposed)
					{
						Monitor.Wait(lockObj);
					}
					if (queue.Count == 0)
					{
						return;
					}
					action = queue.Dequeue();
				}
				try
				{
					action();
				}
				catch (Exception e)
				{
					ZLogger.Log<SingleThreadDispatcher>.Error("Action failed on the dispatcher thread: {0}", e);
				}
			}
		}

		/// <summary>
		/// A delayed call: a system timer that hands the action to the dispatcher's thread.
		/// </summary>
		private sealed class DispatchedTimer : ITimer
		{
			private readonly SingleThreadDispatcher dispatcher;
			private readonly Action action;
			private readonly Timer timer;

			public DispatchedTimer(SingleThreadDispatcher dispatcher, TimeSpan delay, Action action)
			{
				this.dispatcher = dispatcher;
				this.action = action;
				timer = new Timer(state => this.dispatcher.Invoke(this.action), null, delay, Timeout.InfiniteTimeSpan);
			}

			public void Cancel()
			{
				timer.Change(Timeout.Infinite, Timeout.Infinite);
			}

			public void RestartWithTime(float newTime)
			{
				RestartWithTime(TimeSpan.FromSeconds(newTime));
			}

			public void RestartWithTime(TimeSpan newTime)
			{
				timer.Change(newTime, Timeout.InfiniteTimeSpan);
			}
		}

		/// <summary>
		/// A heart beat raised on the dispatcher's thread at a fixed period.
		/// </summary>
		private sealed class DispatchedHeartBeat : IHeartBeat
		{
			private readonly Timer timer;

			public DispatchedHeartBeat(SingleThreadDispatcher dispatcher, TimeSpan period)
			{
				timer = new Timer(state => dispatcher.Invoke(Raise), null, period, period);
			}

			public event Action HeartBeat;

			private void Raise()
			{
				var handler = HeartBeat;
				if (handler != null)
				{
					handler();
				}
			}

			public void Dispose()
			{
				timer.Dispose();
			}
		}
	}
}
