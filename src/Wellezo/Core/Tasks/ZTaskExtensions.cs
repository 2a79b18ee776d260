using System;
using System.Threading;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;

namespace Wellezo.Core.Tasks
{
	/// <summary>
	/// Continuation helpers for tasks. Every continuation here runs synchronously on the thread
	/// that completes the task (at once, on the calling thread, if the task has already
	/// completed), so work started on the main thread continues there.
	/// </summary>
	public static class ZTaskExtensions
	{
		private const TaskContinuationOptions Synchronous = TaskContinuationOptions.ExecuteSynchronously;

		/// <summary>
		/// Runs the action when the task completes, however it completes.
		/// </summary>
		/// <returns>A task that completes after the action has run; it faults if the action throws.</returns>
		public static Task Callback(this Task task, Action<Task> action)
		{
			return task.ContinueWith(action, CancellationToken.None, Synchronous, TaskScheduler.Default);
		}

		/// <summary>
		/// Runs the action when the task completes, however it completes.
		/// </summary>
		public static Task Callback<T>(this Task<T> task, Action<Task<T>> action)
		{
			return task.ContinueWith(action, CancellationToken.None, Synchronous, TaskScheduler.Default);
		}

		/// <summary>
		/// When the task completes, starts the next task from it.
		/// </summary>
		/// <returns>A task standing for the next task.</returns>
		public static Task<TNew> Callback<T, TNew>(this Task<T> task, Func<Task<T>, Task<TNew>> next)
		{
			return task.ContinueWith(next, CancellationToken.None, Synchronous, TaskScheduler.Default).Unwrap();
		}

		/// <summary>
		/// When the task completes, starts the next task from it.
		/// </summary>
		public static Task<TNew> Callback<TNew>(this Task task, Func<Task, Task<TNew>> next)
		{
			return task.ContinueWith(next, CancellationToken.None, Synchronous, TaskScheduler.Default).Unwrap();
		}

		/// <summary>
		/// Continues with a function of the completed task, with the given options.
		/// </summary>
		public static Task<TNew> ContinueWithGeneric<TNew>(this Task<Task> task, Func<Task<Task>, TNew> continuation, TaskContinuationOptions options)
		{
			return task.ContinueWith(continuation, CancellationToken.None, options, TaskScheduler.Default);
		}

		/// <summary>
		/// Completes the source the way the task completed: the same exceptions, cancellation, or
		/// result.
		/// </summary>
		public static void MarshalResults<T>(this TaskCompletionSource<T> source, Task<T> antecedent)
		{
			if (antecedent.IsFaulted)
			{
				source.SetException(antecedent.Exception.InnerExceptions);
			}
			else if (antecedent.IsCanceled)
			{
				source.SetCanceled();
			}
			else
			{
				source.SetResult(antecedent.Result);
			}
		}

		/// <summary>
		/// Completes the source the way the task completed: the same exceptions, cancellation, or
		/// (the task having no result) the default value.
		/// </summary>
		public static void MarshalResults<T>(this TaskCompletionSource<T> source, Task antecedent)
		{
			var typed = antecedent as Task<T>;
			if (typed != null)
			{
				MarshalResults(source, typed);
			}
			else if (antecedent.IsFaulted)
			{
				source.SetException(antecedent.Exception.InnerExceptions);
			}
			else if (antecedent.IsCanceled)
			{
				source.SetCanceled();
			}
			else
			{
				source.SetResult(default(T));
			}
		}

		/// <summary>
		/// When the task succeeds, the returned task gets the function's value; when it faults or
		/// is canceled, the returned task does the same and the function does not run.
		/// </summary>
		public static Task<TNew> CallbackOrForwardErrors<T, TNew>(this Task<T> task, Func<Task<T>, TNew> onSuccess)
		{
			var source = new TaskCompletionSource<TNew>();
			task.CallbackOrForwardErrors(source, onSuccess);
			return source.Task;
		}

		/// <summary>
		/// When the task succeeds, the returned task stands for the task the function starts; when
		/// it faults or is canceled, the returned task does the same and the function does not run.
		/// </summary>
		public static Task<TNew> CallbackOrForwardErrors<T, TNew>(this Task<T> task, Func<Task<T>, Task<TNew>> onSuccess)
		{
			return task.CallbackOrForwardErrors<T, Task<TNew>>(onSuccess).Unwrap();
		}

		/// <summary>
		/// When the task succeeds, the action runs and then the returned task completes; when it
		/// faults or is canceled, the returned task does the same and the action does not run.
		/// </summary>
		public static Task CallbackOrForwardErrors<T>(this Task<T> task, Action<Task<T>> onSuccess)
		{
			return task.CallbackOrForwardErrors<T, bool>(antecedent =>
			{
				onSuccess(antecedent);
				return true;
			});
		}

		/// <summary>
		/// Like <see cref="CallbackOrForwardErrors{T, TNew}(Task{T}, Func{Task{T}, TNew})"/>, but
		/// completes the given source.
		/// </summary>
		/// <returns>The source's task.</returns>
		public static Task<TNew> CallbackOrForwardErrors<T, TNew>(this Task<T> task, TaskCompletionSource<TNew> source, Func<Task<T>, TNew> onSuccess)
		{
			task.ContinueWith(antecedent => Complete(source, antecedent, () => onSuccess(antecedent)), CancellationToken.None, Synchronous, TaskScheduler.Default);
			return source.Task;
		}

		/// <summary>
		/// Like <see cref="CallbackOrForwardErrors{T, TNew}(Task{T}, TaskCompletionSource{TNew}, Func{Task{T}, TNew})"/>
		/// for a task with no result.
		/// </summary>
		public static Task<TNew> CallbackOrForwardErrors<TNew>(this Task task, TaskCompletionSource<TNew> source, Func<Task, TNew> onSuccess)
		{
			task.ContinueWith(antecedent => Complete(source, antecedent, () => onSuccess(antecedent)), CancellationToken.None, Synchronous, TaskScheduler.Default);
			return source.Task;
		}

		/// <summary>
		/// Like CallbackOrForwardErrors, and also logs the fault (of the task or of the function)
		/// to the log, naming the operation.
		/// </summary>
		public static Task<TNew> CallbackOrLogErrors<T, TNew>(this Task<T> task, Logger log, string name, Func<Task<T>, TNew> onSuccess)
		{
			return task.CallbackOrLogErrors(log, name, new TaskCompletionSource<TNew>(), onSuccess);
		}

		/// <summary>
		/// Like CallbackOrForwardErrors, and also logs the fault (of the task or of the function)
		/// to the log, naming the operation.
		/// </summary>
		public static Task<TNew> CallbackOrLogErrors<T, TNew>(this Task<T> task, Logger log, string name, Func<Task<T>, Task<TNew>> onSuccess)
		{
			return task.CallbackOrLogErrors<T, Task<TNew>>(log, name, antecedent => onSuccess(antecedent).LogFault(log, name)).Unwrap();
		}

		/// <summary>
		/// Like CallbackOrForwardErrors, and also logs the fault (of the task or of the function)
		/// to the log, naming the operation; completes the given source.
		/// </summary>
		/// <returns>The source's task.</returns>
		public static Task<TNew> CallbackOrLogErrors<T, TNew>(this Task<T> task, Logger log, string name, TaskCompletionSource<TNew> source, Func<Task<T>, TNew> onSuccess)
		{
			task.ContinueWith(antecedent => Complete(source, antecedent, () => onSuccess(antecedent), log, name), CancellationToken.None, Synchronous, TaskScheduler.Default);
			return source.Task;
		}

		/// <summary>
		/// For a task with no result: when it succeeds, the returned task gets the function's
		/// value; faults are logged and passed on.
		/// </summary>
		public static Task<TNew> CallbackOrLogErrors<TNew>(this Task task, Logger log, string name, Func<Task, TNew> onSuccess)
		{
			var source = new TaskCompletionSource<TNew>();
			task.ContinueWith(antecedent => Complete(source, antecedent, () => onSuccess(antecedent), log, name), CancellationToken.None, Synchronous, TaskScheduler.Default);
			return source.Task;
		}

		/// <summary>
		/// For a task with no result: when it succeeds, the returned task stands for the task the
		/// function starts; faults are logged and passed on.
		/// </summary>
		public static Task<TNew> CallbackOrLogErrors<TNew>(this Task task, Logger log, string name, Func<Task, Task<TNew>> onSuccess)
		{
			var source = new TaskCompletionSource<Task<TNew>>();
			task.ContinueWith(antecedent => Complete(source, antecedent, () => onSuccess(antecedent).LogFault(log, name), log, name), CancellationToken.None, Synchronous, TaskScheduler.Default);
			return source.Task.Unwrap();
		}

		/// <summary>
		/// Runs the callback once: when the task completes (timedOut false), or when the timeout
		/// runs out first (timedOut true, the task still running). The timeout is counted on the
		/// dispatcher (see <see cref="TaskUtil.Delay(TimeSpan, ThreadDispatcherBase)"/>). A zero or
		/// negative timeout means no timeout.
		/// </summary>
		/// <returns>A task that completes after the callback has run.</returns>
		public static Task CallbackWithTimeout(this Task task, Action<Task, bool> callback, TimeSpan timeout, ThreadDispatcherBase threadDispatcher = null)
		{
			var done = new TaskCompletionSource<bool>();
			bool called = false;
			Action<bool> once = timedOut =>
			{
				if (called)
				{
					return;
				}
				called = true;
				try
				{
					callback(task, timedOut);
					done.SetResult(true);
				}
				catch (Exception e)
				{
					done.SetException(e);
				}
			};

			task.ContinueWith(antecedent => once(false), CancellationToken.None, Synchronous, TaskScheduler.Default);
			if (timeout > TimeSpan.Zero && !task.IsCompleted)
			{
				TaskUtil.Delay(timeout, threadDispatcher).Callback(delayTask => once(true));
			}
			return done.Task;
		}

		/// <summary>
		/// Runs the callback once: when the task completes (timedOut false), or when the timeout
		/// runs out first (timedOut true, the task still running).
		/// </summary>
		public static Task CallbackWithTimeout<T>(this Task<T> task, Action<Task<T>, bool> callback, TimeSpan timeout, ThreadDispatcherBase threadDispatcher = null)
		{
			return ((Task)task).CallbackWithTimeout((t, timedOut) => callback(task, timedOut), timeout, threadDispatcher);
		}

		/// <summary>
		/// A task that completes with this task when it completes within the timeout, and is
		/// canceled if the timeout runs out first. Unwrap it to wait on the task itself with the
		/// timeout.
		/// </summary>
		public static Task<Task<T>> Timeout<T>(this Task<T> task, TimeSpan timeout, ThreadDispatcherBase threadDispatcher = null)
		{
			var source = new TaskCompletionSource<Task<T>>();
			task.CallbackWithTimeout((t, timedOut) =>
			{
				if (timedOut)
				{
					source.TrySetCanceled();
				}
				else
				{
					source.TrySetResult(t);
				}
			}, timeout, threadDispatcher);
			return source.Task;
		}

		private static void Complete<TNew>(TaskCompletionSource<TNew> source, Task antecedent, Func<TNew> onSuccess, Logger log = null, string name = null)
		{
			if (antecedent.IsFaulted)
			{
				if (log != null)
				{
					log.Error(antecedent.Exception.InnerException, "{0} failed.", name);
				}
				source.TrySetException(antecedent.Exception.InnerExceptions);
				return;
			}
			if (antecedent.IsCanceled)
			{
				source.TrySetCanceled();
				return;
			}

			TNew value;
			try
			{
				value = onSuccess();
			}
			catch (Exception e)
			{
				if (log != null)
				{
					log.Error(e, "{0} callback failed.", name);
				}
				source.TrySetException(e);
				return;
			}
			source.TrySetResult(value);
		}

		/// <summary>
		/// Logs a fault of the task the function started; the task itself is returned unchanged.
		/// </summary>
		private static Task<T> LogFault<T>(this Task<T> task, Logger log, string name)
		{
			task.ContinueWith(t =>
			{
				if (t.IsFaulted)
				{
					log.Error(t.Exception.InnerException, "{0} failed.", name);
				}
			}, CancellationToken.None, Synchronous, TaskScheduler.Default);
			return task;
		}
	}
}
