using System;
using System.Collections.Generic;
using Wellezo.Core.Util;

namespace Wellezo.Core.CustomCoroutines
{
	/// <summary>
	/// Runs work frame by frame on the dispatcher's thread, paced by the dispatcher's heart beat.
	/// The adapters say how yielded engine objects are waited on.
	/// </summary>
	public class Coroutines : IDisposable
	{
		private readonly object lockObj = new object();
		private readonly IHeartBeat heartBeat;
		private readonly ICoroutineAdapter[] adapters;
		private List<Action> nextFrameActions = new List<Action>();

		public Coroutines(IThreadDispatcher threadDispatcher, ICoroutineAdapter[] adapters)
		{
			this.adapters = adapters ?? new ICoroutineAdapter[0];
			this.heartBeat = threadDispatcher.GenerateHeartBeat();
			this.heartBeat.HeartBeat += OnHeartBeat;
		}

		/// <summary>
		/// Runs the action on the next beat (the next frame), not now.
		/// </summary>
		public void CallDelayActionNextFrame(Action action)
		{
			lock (lockObj)
			{
				nextFrameActions.Add(action);
			}
		}

		public void Dispose()
		{
			heartBeat.HeartBeat -= OnHeartBeat;
			heartBeat.Dispose();
			foreach (var adapter in adapters)
			{
				adapter.Dispose();
			}
		}

		private void OnHeartBeat()
		{
			List<Action> actions;
			lock (lockObj)
			{
				if (nextFrameActions.Count == 0)
				{
					return;
				}
				// Actions added while these run wait for the beat after.
				actions = nextFrameActions;
				nextFrameActions = new List<Action>();
			}
			foreach (var action in actions)
			{
				action();
			}
		}
	}
}
