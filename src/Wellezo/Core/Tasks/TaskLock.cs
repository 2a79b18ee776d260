/*
 * Runs asynchronous work one item at a time: each Lock call queues a starter, only the queue head
 * runs, and when its task finishes its result is copied to the caller's task and the next head
 * starts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Wellezo.Core.Tasks
{
	/// <summary>
	/// Queues tasks to ensure that only one task is running at a time.
	/// </summary>
	public class TaskLock
	{
		private Queue<Action> queuedTasks = new Queue<Action>(2);

		public TaskLock()
		{
		}

		public Task Lock(Func<Task> taskCreator)
		{
			return Lock<bool>(() =>
			                  {
				var result = new TaskCompletionSource<bool>();
				taskCreator().Callback(antecedent => result.MarshalResults(antecedent));
				return result.Task;
			});
		}

		public Task<T> Lock<T>(Func<Task<T>> taskCreator)
		{
			var result = new TaskCompletionSource<T>();
			Action pumpQueue = () =>
							   {
									if (queuedTasks.Count > 0)
									{
										// Peek, not Dequeue, so Count stays above zero while the
										// head runs and new calls only enqueue.
										queuedTasks.Peek().Invoke();
									}
								};
			Action next = null;
			next = () =>
			       {
				       Task<T> task;
				       try
				       {
					       // A synchronous throw becomes a faulted task, so the queue still
					       // advances.
					       task = taskCreator();
				       }
				       catch (Exception ex)
				       {
					       var failed = new TaskCompletionSource<T>();
					       failed.SetException(ex);
					       task = failed.Task;
				       }
			       	task.Callback(antecedent =>
			       	              {
				       	result.MarshalResults(antecedent);	
				       	queuedTasks.Dequeue();
				       	pumpQueue();
			       	});
			       };
			queuedTasks.Enqueue(next);
			// A count of 1 means nothing was running, so start now; otherwise the running head's
			// callback reaches this entry.
			if (queuedTasks.Count == 1)
			{
				pumpQueue();
			}
			return result.Task;
		}
	}
}
