using System;
using System.Threading.Tasks;
using System.Threading;
using Wellezo.Core.Tasks;
using Wellezo.Core.ZLogger;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
	/**
	 * Asynchronous helper to retry a Task with an X seconds delay between them
	 * first retry = initialDelay
	 * second retry = initialDelay * retryIntervalMultiplier
	 */
	class RetryHelper
	{
		public RetryHelper() {}
	}
	
	/// <summary>
	/// Delays grow geometrically and are capped, e.g. initial 2s, multiplier 2, cap 10s: waits 2s,
	/// 4s, 8s, 10s, 10s.
	/// </summary>
	public class RetryHelper<T> where T : Result
	{
		#region Properties
		private Func<Task<T>> task;
		
		private readonly int maxRetries;
		private readonly TimeSpan initialDelay;
		private readonly double retryIntervalMultiplier;
		private readonly TimeSpan maxRetryDelay;
		private readonly Logger log;
		private readonly ThreadDispatcherBase threadDispatcher;
		
		private CancellationTokenSource retryDelayCancellationSource;
		#endregion
		
		public RetryHelper(Func<Task<T>> task, 
		                   int maxRetries, 
		                   TimeSpan initialDelay, 
		                   double retryIntervalMultiplier,
		                   TimeSpan maxRetryDelay,
		                   Logger log = null,
		                   ThreadDispatcherBase threadDispatcher = null)
		{
			this.task = task;
			this.maxRetries = maxRetries;
			this.initialDelay = initialDelay;
			this.retryIntervalMultiplier = retryIntervalMultiplier;
			this.maxRetryDelay = maxRetryDelay;
			this.log = log ?? Log<RetryHelper<T>>.Instance;
			this.threadDispatcher = threadDispatcher;
		}
		
		/// <summary>
		/// Start attempting to run the task
		/// </summary>
		public Task<T> RunTask()
		{
			// First attempt runs at once; initialDelay is the wait before the first retry.
			return TryTask(0, initialDelay);
		}
		
		/// <summary>
		/// ForceRetryNow can be used to cancel any possible ongoing delay and start a new task
		///</summary>
		public void ForceRetryNow()
		{
			// Cancelling ends the current delay early; the retry then still runs, since the delay
			// callback does not check for cancellation.
			if(this.retryDelayCancellationSource != null)
			{
				retryDelayCancellationSource.Cancel();
			}
		}
		
		private Task<T> TryTask(int retries, TimeSpan currentDelay)
		{
			return task().Callback(triedTask => 
			{
				// Gives up after maxRetries retries (maxRetries + 1 attempts in total); a
				// cancelled task is never retried.
				if(retries >= maxRetries || triedTask.IsCanceled)
				{ //Exit with the last result
					return triedTask;
				} 
				else if(triedTask.IsFaulted || !triedTask.Result.IsSuccessful) 
				{ //The tried task failed at end, let's wait a bit and try again
					//Task.Delay does not accept a TimeSpan for .NET 4.0, only on .NET 4.5 
					retryDelayCancellationSource = new CancellationTokenSource();
					// The token source is kept in a field so ForceRetryNow can cut this wait
					// short.
					return TaskUtil.Delay(currentDelay, retryDelayCancellationSource.Token, threadDispatcher).Callback<T>(delayTask => {
						retryDelayCancellationSource = null;
						//We waited a bit! let's try again
						int newRetries = retries + 1;
						//Update retry delay based on the delay time and using the multiplier provided
						currentDelay = TimeSpan.FromTicks((long)(currentDelay.Ticks * retryIntervalMultiplier));
						//Max delay pair value
						if(currentDelay >= maxRetryDelay)
						{
							currentDelay = maxRetryDelay;
						}
						return TryTask(newRetries, currentDelay);
					});
				}
				
				//The tried task was successful!
				return triedTask;
			});
		}
	}
}
