using System;
using System.Collections;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Core.CustomCoroutines
{
	/// <summary>
	/// Waits on engine yield values (WaitForSeconds, requests, ...) for the custom coroutines: the
	/// engine itself waits on the value in one of its coroutines.
	/// </summary>
	public static class UnityCoroutines
	{
		public static ICoroutineAdapter CreateAdapter()
		{
			return new Adapter();
		}

		private sealed class Adapter : ICoroutineAdapter
		{
			public ICoroutineWait Convert(object obj)
			{
				return new Wait(obj);
			}

			public void Dispose()
			{
			}
		}

		/// <summary>
		/// Done once an engine coroutine that yields the value has ended.
		/// </summary>
		private sealed class Wait : ICoroutineWait
		{
			private readonly Task task;
			private bool canceled;

			public Wait(object yieldValue)
			{
				task = TaskUtil.RunUnityCoroutine(YieldOnce(yieldValue));
			}

			public bool IsDone()
			{
				return task.IsCompleted;
			}

			public void Cancel()
			{
				canceled = true;
			}

			public void NotifyWhenDone(Action callback, IThreadDispatcher threadDispatcher)
			{
				task.Callback(t =>
				{
					if (!canceled)
					{
						threadDispatcher.Invoke(callback);
					}
				});
			}

			private static IEnumerator YieldOnce(object yieldValue)
			{
				yield return yieldValue;
			}
		}
	}
}
