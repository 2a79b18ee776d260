using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Wellezo.Core.Util;
using Wellezo.Core.UnityUtil;

namespace Wellezo.Core.Tasks
{
	/// <summary>
	/// Utility class to run tasks exclusively and to run unity coroutines.
	/// Note that this class MUST be use from the main thread.
	/// </summary>
	public static class TaskUtil
	{
		/// <summary>
		/// A mapping of string names to a queue of related exclusive tasks.
		/// A background pump of tasks will start as new exclusive tasks are added to the queue as long as there at least
		/// one task in the queue.
		/// After the exclusive task the item's task is completed and the next item is removed from the queue.
		/// </summary>
		private static Dictionary<string, Queue<System.Action>> exclusiveTasks = new Dictionary<string, Queue<System.Action>>();

		/// <summary>
		/// Executes a task producing method exclusively, preventing additional executions until the task has completed.
		/// If another attempt is made in the meantime, that task will start after the current one has finished completing.
		/// Exclusivity is based on the method signature, not the final task that is returned.
		/// </summary>
		/// <returns>A <see cref="T:System.Threading.Tasks.Task"/> representing the completion of the task.</returns>
		/// <param name="taskCreator">The method that creates the task.</param>
		public static Task RunExclusively(Func<Task> taskCreator)
		{
			// The key is the short type name plus the method name, e.g. "Saver.Load". Every
			// delegate to that method shares one queue whatever its target instance, and
			// same-named types in different namespaces share one too. It is built from the
			// caller's delegate because the wrapper below would give every caller the same key.
			var id = (taskCreator.Method.ReflectedType.Name + "." + taskCreator.Method.Name);

			// Adapts a plain Task to Task<bool> so the generic queue can hold it; the wrapper task
			// is completed only from the original task's callback.
			Func<Task<bool>> wrapper = () => {
				var wrappedTaskSource = new TaskCompletionSource<bool>();
				var wrapperTask = wrappedTaskSource.Task;

				// taskCreator runs only when the queue reaches this entry, not when RunExclusively
				// is called.
				var originalTask = taskCreator();
				originalTask.Callback(antecedent => {
					wrappedTaskSource.MarshalResults(antecedent);
				});

				return wrapperTask;
			};

			return RunExclusivelyCommon(wrapper, id);
		}

		/// <summary>
		/// Executes a task producing method exclusively, preventing additional executions until the task has completed.
		/// If another attempt is made in the meantime, that task will start after the current one has finished completing.
		/// Exclusivity is based on the method signature, not the final task that is returned.
		/// </summary>
		/// <returns>A <see cref="T:System.Threading.Tasks.Task"/> that represents the original task.</returns>
		/// <param name="taskCreator">The method that creates the task.</param>
		/// <typeparam name="T">The type of value returned by the result of the task.</typeparam>
		public static Task<T> RunExclusively<T>(Func<Task<T>> taskCreator)
		{
			var id = (taskCreator.Method.ReflectedType.Name + "."+taskCreator.Method.Name);
			return RunExclusivelyCommon(taskCreator, id);
		}

		/// <summary>
		/// Nothing here locks the dictionary or the queues, so this relies on the class being used
		/// from the main thread as its summary requires.
		/// </summary>
		private static Task<T> RunExclusivelyCommon<T>(Func<Task<T>> taskCreator, string id)
		{
			var enqueuedTaskSource = new TaskCompletionSource<T>();
			var enqueuedTask = enqueuedTaskSource.Task;

			Queue<System.Action> tasks = null;
			// One queue per key, created on first use and removed again once it drains.
			if (!exclusiveTasks.TryGetValue (id, out tasks)) {
				tasks = new Queue<System.Action> ();
				exclusiveTasks.Add (id, tasks);
			}

			// The head of the queue is the running entry and stays queued until its task finishes.
			// An empty queue removes its key, so a later call for the same id starts a fresh
			// queue.
			System.Action pumpQueue = delegate {
				if (tasks.Count > 0) {
					tasks.Peek().Invoke ();
				} else {
					exclusiveTasks.Remove(id);
				}
			};

			System.Action task = null;
			task = () => {
				var originalTask = taskCreator();
				// The caller's task gets its results before the queue advances. Dequeue must come
				// before pumpQueue so Peek returns the next entry rather than this finished one.
				originalTask.Callback(antecedent => {
					enqueuedTaskSource.MarshalResults(antecedent);
					
					// dequeue this task, it has finished
					tasks.Dequeue ();
					pumpQueue();
				});
			};

			tasks.Enqueue (task);
			// A count of 1 means nothing with this id is running, so start now; otherwise the
			// running entry's callback starts this one when it finishes.
			if (tasks.Count == 1) {
				pumpQueue();
			}

			return enqueuedTask;
		}

		/// <summary>
		/// A list of pending unity coroutines.
		/// This is a HashSet so that multiple attempts to pump a particular coroutine will only end up
		/// with one coroutine call to MoveNext.
		/// </summary>
		private static HashSet<IEnumerator> unityCoroutines = new HashSet<IEnumerator>();

		/// <summary>
		/// Start a managed unity coroutine that can be safely awaited from a task.
		/// </summary>
		/// <param name="coroutine">The coroutine to start.</param>
		/// <returns>A <see cref="T:System.Threading.Tasks.Task"/> that is started immediately that will complete after the coroutine has completed.</returns>
		public static Task RunUnityCoroutine(IEnumerator coroutine)
		{
			// wrapperCoroutine is declared before it is assigned so the completion lambda can
			// capture it and remove it from the set.
			var continuationTaskSource = new TaskCompletionSource<bool>();
			IEnumerator wrapperCoroutine = null;
			wrapperCoroutine = UnityCoroutineRunner(coroutine, e => {
				unityCoroutines.Remove(wrapperCoroutine);
				// An exception from the coroutine faults the returned task; a normal end completes
				// it with true.
				if (e != null) {
					continuationTaskSource.SetException(e);
				} else {
					continuationTaskSource.SetResult(true);
				}
			});

			// Added before StartCoroutine, which runs the first step at once. A coroutine that
			// finishes in that step has already been added, so its own removal takes it out again.
			unityCoroutines.Add(wrapperCoroutine);
			TaskUtil.Runner.StartCoroutine(wrapperCoroutine);

			return continuationTaskSource.Task;
		}

		/// <summary>
		/// A method that will run a unity coroutine and callback when it has finished.
		/// Based on http://forum.unity3d.com/threads/about-coroutine-error-handling.120265/#post-1511462
		/// </summary>
		/// <param name="coroutine">The coroutine to run.</param>
		/// <param name="callback">A callback to report completion and/or errors.</param>
		public static IEnumerator UnityCoroutineRunner(IEnumerator coroutine, System.Action<Exception> callback)
		{
			// MoveNext sits inside the try while the yield stays outside, since C# allows no yield
			// return in a try block that has a catch clause.
			var continueLoop = true;
			while (continueLoop)
			{
				try
				{
					continueLoop = coroutine.MoveNext();
				}
				catch (Exception ex)
				{
					// The callback runs exactly once: with the exception here, or with null after
					// the last step.
					callback(ex);
					yield break;
				}

				if (continueLoop)
				{
					// Passes the inner coroutine's yield value (e.g. a WaitForSeconds) to Unity
					// unchanged.
					yield return coroutine.Current;
				}
			}

			callback(null);
		}

		/// <summary>
		/// Pumps the unity coroutines.
		/// </summary>
		public static void PumpUnityCoroutines()
		{
			// make a copy of the coroutines we know about at this time (keep in-loop changes from screwing us up)
			var localCoroutines = new IEnumerator[unityCoroutines.Count];
			// Copy first: finished coroutines remove themselves from the set during MoveNext, and
			// changing a HashSet while enumerating it throws.
			unityCoroutines.CopyTo(localCoroutines);

			// start each coroutine in order
			foreach (var coroutine in localCoroutines) {
				coroutine.MoveNext ();
			}
		}

		/// <summary>Creates a task that will complete when any task in an array has completed.</summary>
		/// <param name="tasks">The tasks to monitor for completion.</param>
		/// <returns>A task that represents the first task to complete.</returns>
		public static Task<Task> WhenAny(params Task[] tasks)
		{
			if (tasks == null) throw new ArgumentNullException("tasks");
			// An empty array throws, because the returned task could otherwise never complete.
			if (tasks.Length == 0) throw new ArgumentException(
				"The tasks argument contains no tasks.", "tasks");

			int numTasks = tasks.Length;

			// make an internal copy to keep the user from maninpulating it while we're using it and avoid using the params keyword
			var tasksCopy = new Task[numTasks];
			// The copy means later changes to the caller's array don't change which tasks are
			// watched.
			for (int i=0;i<numTasks;++i) 
			{
				var task = tasks[i];
				// validate each task
				if (task == null) 
				{
					throw new ArgumentException("The tasks argument contains no tasks.", "tasks");
				}
				tasksCopy [i] = task;
			}

			return InternalWhenAny (tasksCopy);
		}

		/// <summary>Creates a task that will complete when any task in an enumerable has completed.</summary>
		/// <param name="tasks">The tasks to monitor for completion.</param>
		/// <returns>A task that represents the first task to complete.</returns>
		public static Task<Task> WhenAny(IEnumerable<Task> tasks)
		{
			if (tasks == null) throw new ArgumentNullException("tasks");

			// make an internal copy to keep the user from maninpulating it while we're using it
			var tasksCopy = new List<Task>();
			foreach (var task in tasks) 
			{
				// validate each task
				if (task == null) 
				{
					throw new ArgumentException("The tasks argument included a null value.", "tasks");
				}
				tasksCopy.Add (task);
			}

			// Emptiness is checked after copying because an enumerable's count is only known once
			// it has been enumerated.
			if (tasksCopy.Count == 0) {
				throw new ArgumentException ("The tasks argument contains no tasks.", "tasks");
			}

			return InternalWhenAny(tasksCopy.ToArray());
		}

		private static Task<Task> InternalWhenAny(Task[] tasks)
		{
			int numTasks = tasks.Length;

			var whenAnySource = new TaskCompletionSource<Task>();

			for (int i=0;i<numTasks;++i) 
			{
				var task = tasks[i];
				// The first task to finish wins; later ones see the source completed and return.
				// The result is the finished task itself, so a faulted or canceled task still
				// completes the returned task successfully.
				task.ContinueWith(
					inner => { 
						// for WhenAny, once we're completed (maybe faulted by some other task, ignore this task.)
						if (whenAnySource.Task.IsCompleted) 
						{
							return;
						}

						whenAnySource.SetResult(inner);
					},
					TaskContinuationOptions.ExecuteSynchronously
				);
			}

			return whenAnySource.Task;
		}

		/// <summary>Creates a task that will complete when any task from an array has completed.</summary>
		/// <param name="tasks">The tasks to monitor for completion.</param>
		/// <returns>A task that represents the first task to complete.</returns>
		/// <exception cref="T:System.ArgumentNullException">The <paramref name="tasks"/> argument is null.</exception>
		/// <exception cref="T:System.ArgumentException">The tasks array contains no tasks.- or -The tasks array contains a null value.</exception>
		public static Task<Task<TResult>> WhenAny<TResult>(params Task<TResult>[] tasks)
		{
			// Array covariance lets Task<TResult>[] pass as Task[] without a copy; the overload
			// called here makes the copy.
			var whenAnyTask = WhenAny((Task[])tasks);
			// The cast back holds because every watched task is a Task<TResult>.
			return whenAnyTask.ContinueWithGeneric<Task<TResult>>(
				antecedent => (Task<TResult>)antecedent.Result,
				TaskContinuationOptions.ExecuteSynchronously
			);
		}

		/// <summary>Creates a task that will complete when any task from an enumerable has completed.</summary>
		/// <param name="tasks">The tasks to monitor for completion.</param>
		/// <returns>A task that represents the first task to complete.</returns>
		/// <exception cref="T:System.ArgumentNullException">The <paramref name="tasks"/> argument is null.-or- The tasks argument is null.</exception>
		/// <exception cref="T:System.ArgumentException">The tasks argument contains no tasks.- or -The tasks argument contains a null value.</exception>
		public static Task<Task<TResult>> WhenAny<TResult>(IEnumerable<Task<TResult>> tasks)
		{
			var whenAnyTask = WhenAny((IEnumerable<Task>)tasks);
			return whenAnyTask.ContinueWithGeneric<Task<TResult>>(
				antecedent => (Task<TResult>)antecedent.Result,
				TaskContinuationOptions.ExecuteSynchronously
			);
		}

		/// <summary>
		/// Create a task that completes when all of the specific tasks have completed.
		/// Errors and cancellation in the tasks will not be observed and will remain marked as such.
		/// </summary>
		/// <param name="tasks">An enumerable list of tasks to wait on.</param>
		/// <returns>A task that represents the completion (success, failure or cancellation) of all of the given tasks.</returns>
		public static Task WhenAll(IEnumerable<Task> tasks)
		{
			if (tasks == null) throw new ArgumentNullException("tasks");

			// An array goes to the params overload, which copies it and checks it for nulls.
			var arrayTasks = tasks as Task[];
			if (arrayTasks != null) 
			{
				return WhenAll (arrayTasks);
			}

			// Unlike WhenAny, an empty sequence is allowed and yields an already completed task.
			var listTasks = new List<Task> ();
			foreach (var item in tasks) 
			{
				if (item == null) 
				{
					throw new ArgumentException ("The tasks argument included a null value.", "tasks");
				}
				listTasks.Add (item);
			}

			return InternalWhenAll (listTasks.ToArray ());
		}

		/// <summary>
		/// Create a task that completes when all of the specific tasks have completed (or failed.)
		/// Errors and cancellation in the tasks will not be observed and will remain marked as such.
		/// </summary>
		/// <param name="tasks">A list of tasks to wait on.</param>
		/// <returns>A task that represents the completion (success, failure or cancellation) of all of the given tasks.</returns>
		public static Task WhenAll(params Task[] tasks)
		{
			if (tasks==null) throw new ArgumentNullException ("tasks");

			var inTasksLength = tasks.Length;

			if (inTasksLength == 0) 
			{
				return InternalWhenAll (tasks);
			}

			// params will create a new array for us, we need to combine the copy with checking for null values
			var tasksCopy = new Task[inTasksLength];
			for (int i=0;i<inTasksLength;++i) 
			{
				var task = tasks[i];
				if (task == null) 
				{
					throw new ArgumentException("The tasks argument included a null value.", "tasks");
				}
				tasksCopy[i] = task;
			}

			return InternalWhenAll(tasksCopy);
		}

		private static Task InternalWhenAll(Task[] tasks)
		{
			var outTasksLength = tasks.Length;

			// nothing to wait on, hand back a completed task
			if (outTasksLength == 0) 
			{
				// Returning a finished task lets an await on empty input continue without waiting.
				return Task.FromResult<bool>(true);
			}

			var whenAllSource = new TaskCompletionSource<bool>();
			var exceptions = new List<Exception> ();
			var canceled = false;
			// finishedCount, exceptions and canceled are shared by every continuation below
			// and are guarded by a lock on exceptions.
			var finishedCount = 0;

			for (int i = 0; i < outTasksLength; ++i) 
			{
				var task = tasks[i];
				task.ContinueWith(
					inner => {
						if (whenAllSource.Task.IsCompleted)
						{
							throw new Exception("WhenAll TaskCompletionSource already completed");
						}

						lock (exceptions) {
						// for WhenAll we want to wait for all of the tasks to complete before starting
						// the "continuation" (that is, completing the task we just handed back)
						if (inner.IsFaulted) {
							// Only the first inner exception of each faulted task's
							// AggregateException is kept.
							exceptions.Add(inner.Exception.InnerException);
						} else if (inner.IsCanceled) {
							canceled = true;
						}

						// only complete the final task when all of the sub tasks are all done
						++finishedCount;
						// Faults outrank cancellation, which outranks success. For example, of
						// three tasks, if one faults and one is canceled, the result faults with
						// that single exception.
						if (finishedCount == tasks.Length) {
							if (exceptions.Count > 0) {
								whenAllSource.SetException(exceptions);
							} else if (canceled) {
								whenAllSource.SetCanceled();
							} else {
								whenAllSource.SetResult(true);
							}
						}
						}
					},
					TaskContinuationOptions.ExecuteSynchronously
				);
			}

			return whenAllSource.Task;
		}

        /// <summary>Creates a task that will complete when all of the <see cref="T:System.Threading.Tasks.Task`1"/> objects in an enumerable have  completed.</summary>
        /// <param name="tasks">The enumerable of tasks to wait on for completion.</param>
        /// <returns><c>Task&lt;T[]&gt;</c> with a tuple of the results from each of the tasks upon successful completion</returns>
		public static Task<TResult[]> WhenAll<TResult>(IEnumerable<Task<TResult>> tasks)
		{
			if (tasks == null) throw new ArgumentNullException("tasks");

			var arrayTasks = tasks as Task<TResult>[];
			if (arrayTasks != null) 
			{
				return WhenAll<TResult>(arrayTasks);
			}

			var listTasks = new List<Task<TResult>> ();
			foreach (var item in tasks) 
			{
				if (item == null) 
				{
					throw new ArgumentException ("The tasks argument included a null value.", "tasks");
				}
				listTasks.Add (item);
			}

			return InternalWhenAllGeneric<TResult> (listTasks.ToArray());
		}

        /// <summary>Creates a task that will complete when all of the <see cref="T:System.Threading.Tasks.Task`1"/> objects in an enumerable collection have completed.</summary>
        /// <param name="tasks">The task to monitor for completion.</param>
        /// <returns>
		/// <c>Task&lt;T[]&gt;</c> with a tuple of the results from each of the tasks upon successful completion.
		/// Exceptions from the tasks will be properly handled and re-thrown as an AggregateException
		/// or, if only one task faulted, it will be rethrown as the original exception as expected.
		/// </returns>
		public static Task<TResult[]> WhenAll<TResult>(params Task<TResult>[] tasks)
		{
			if (tasks==null) throw new ArgumentNullException ("tasks");

			var inTasksLength = tasks.Length;

			if (inTasksLength == 0) 
			{
				return InternalWhenAllGeneric<TResult>(tasks);
			}

			// params will create a new array for us, we need to combine the copy with checking for null values
			var tasksCopy = new Task<TResult>[inTasksLength];
			for (int i=0;i<inTasksLength;++i) 
			{
				var task = tasks[i];
				if (task == null) 
				{
					throw new ArgumentException("The tasks argument included a null value.", "tasks");
				}
				tasksCopy[i] = task;
			}

			return InternalWhenAllGeneric(tasksCopy);
		}

        /// <summary>
        /// Worker abstraction to create a a task that will complete when all of the <see cref="T:System.Threading.Tasks.Task`1"/> objects in an array have completed.
        /// The returned task will complete when all of the provided tasks have completed.
        /// </summary>
        /// <param name="tasks">the tasks to wait on for completion.</param>
        /// <returns><c>Task&lt;T[]&gt;</c> with a tuple of the results from each of the <see cref="T:System.Threading.Tasks.Task`1"/> objects upon successful completion</returns>
		private static Task<TResult[]> InternalWhenAllGeneric<TResult>(Task<TResult>[] tasks)
		{
			var taskCount = tasks.Length;
			if (taskCount == 0) 
			{
				// Empty input gives an already completed task holding a zero-length array.
				var snapTask = Task.FromResult<TResult[]>(new TResult[0]);
				return snapTask;
			}

			var whenAllSource = new TaskCompletionSource<TResult[]>();
			var exceptions = new List<Exception> ();
			var canceled = false;
			var finishedCount = 0;

			for (int i = 0; i < taskCount; ++i) 
			{
				var task = tasks[i];
				task.ContinueWith(
					inner => {
						if (whenAllSource.Task.IsCompleted)
						{
							throw new Exception("WhenAll TaskCompletionSource already completed");
						}

						lock (exceptions) {
						if (inner.IsFaulted) {
							exceptions.Add(inner.Exception.InnerException);
						} else if (inner.IsCanceled) {
							canceled = true;
						}

						++finishedCount;
						if (finishedCount == tasks.Length) {
							if (exceptions.Count > 0) {
								whenAllSource.SetException(exceptions);
							} else if (canceled) {
								whenAllSource.SetCanceled();
							} else {
								// Results are read in input order, not completion order: for tasks
								// [a, b] where b finishes first, the array is [a.Result,
								// b.Result]. Reading Result cannot block here, since every task
								// has already succeeded.
								var allResult = new TResult[taskCount];
								for (int j = 0; j < taskCount; ++j)
								{
									allResult[j] = tasks[j].Result;
								}
								whenAllSource.SetResult(allResult);
							}
						}
						}
					},
					TaskContinuationOptions.ExecuteSynchronously
				);
			}

			return whenAllSource.Task;
		}


		/// <summary>
		/// Delay the specified millisecondsDelay.
		/// </summary>
		/// <param name="millisecondsDelay">delay in milliseconds.</param>
		/// <param name="threadDispatcher">is the threadDispatcher which will be used for the task.
        /// Delay method does not have cancellation token so if you want to fail before you need
        /// to check in your function.
        /// To use this method you can pass a <see cref="Wellezo.Core.Util.ThreadDispatcherBase"/>
        /// inheritor which will be used to run the task.
        /// If you do NOT pass anything you would simply get an <see cref="UnityThreadDispatcher"/>
        /// which will work in the unity main thread.</param>
		[Obsolete("Use Delay(TimeSpan, ThreadDispatcherBase) instead.")]
		public static Task Delay(
			int millisecondsDelay,
			ThreadDispatcherBase threadDispatcher = null)
		{
            // A default CancellationToken has no source, so it never reports cancellation.
            return Delay(
				TimeSpan.FromMilliseconds(millisecondsDelay),
				default(CancellationToken),
				threadDispatcher);
		}

		/// <summary>
		/// Delay the specified millisecondsDelay and cancellationToken to terminate the task.
        /// You can use this method even if you want to terminate the task in the middle.
		/// </summary>
		/// <param name="millisecondsDelay">delay in milliseconds.</param>
		/// <param name="cancellationToken">CancellationToken to check before triggering completion task.</param>
		/// <param name="threadDispatcher">is the threadDispatcher which will be used for the task.
        /// To use this method you can pass a <see cref="Wellezo.Core.Util.ThreadDispatcherBase"/>
        /// inheritor which will be used to run the task.
        /// If you do NOT pass anything you would simply get an <see cref="UnityThreadDispatcher"/>
        /// which will work in the unity main thread.</param>
		[Obsolete("Use Delay(TimeSpan, CancellationToken, ThreadDispatcherBase) instead.")]
		public static Task Delay(int millisecondsDelay, CancellationToken cancellationToken, ThreadDispatcherBase threadDispatcher = null)
		{
            return Delay(TimeSpan.FromMilliseconds(millisecondsDelay), cancellationToken, threadDispatcher);
		}

        /// <summary>
        /// Delay commandeered task to wait for a certain amount of time.
        /// </summary>
        /// <param name="delay">A <see cref="T:System.TimeSpan"/> that represents the time to delay.</param>
        /// <param name="threadDispatcher">is the threadDispatcher which will be used for the task.
        /// To use this method you can pass a <see cref="Wellezo.Core.Util.ThreadDispatcherBase"/>
        /// inheritor which will be used to run the task.
        /// If you do NOT pass anything you would simply get an <see cref="UnityThreadDispatcher"/>
        /// which will work in the unity main thread.</param>
        public static Task Delay(
            TimeSpan delay,
            ThreadDispatcherBase threadDispatcher = null)
        {
            return Delay(delay, default(CancellationToken), threadDispatcher);
        }

		/// <summary>
		/// Delay commandeered task to wait for a certain amount or when cancellation token is triggered.
		/// </summary>
        /// <param name="delay">A <see cref="T:System.TimeSpan"/> that represents the time to delay</param>
        /// <param name="cancellationToken">CancellationToken to check before triggering completion task.</param>
		/// <param name="threadDispatcher">is the threadDispatcher which will be used for the task.
        /// To use this method you can pass a <see cref="Wellezo.Core.Util.ThreadDispatcherBase"/>
        /// inheritor which will be used to run the task.
        /// If you do NOT pass anything you would simply get an <see cref="UnityThreadDispatcher"/>
        /// which will work in the unity main thread.</param>
		public static Task Delay(
            TimeSpan delay,
			CancellationToken cancellationToken,
			ThreadDispatcherBase threadDispatcher = null)
		{
			// Task.Delay ends canceled if the token is canceled before the time is up.
			var delayTask = Task.Delay(delay, cancellationToken);
            var delayTaskWrapper = new TaskCompletionSource<bool>();

			// A dispatcher passed here is used for this call only. Calls that pass none use the
			// cached UnityThreadDispatcher, which is created only while nothing is cached.
			if (threadDispatcher == null) 
			{
				if (cachedThreadDispatcher == null)
				{
					cachedThreadDispatcher = new UnityThreadDispatcher ();
				}
				threadDispatcher = cachedThreadDispatcher;
			}

			// The wrapper is completed from inside the dispatcher's Invoke, not on the thread
			// where the delay finished.
			delayTask.Callback(antecedent => 
			{
					threadDispatcher.Invoke(() => delayTaskWrapper.MarshalResults(antecedent));
			});

			return delayTaskWrapper.Task;
		}

		/// <summary>
		/// The Unity Task Runner object.
		/// </summary>
		/// <value>The unity runner.</value>
		public static UnityTaskRunner Runner
		{
			// The first access creates the runner.
			get
			{
				return UnityTaskRunner.GetInstance();
			}
		}

        private static ThreadDispatcherBase cachedThreadDispatcher = null;

		/// <summary>
		/// Cleans up the task runtime.
		/// </summary>
		public static void Cleanup()
		{
			// Uses Instance rather than Runner so cleanup never creates a runner just to destroy
			// it. DestroyImmediate runs OnDestroy at once, which clears the cached instance.
			UnityTaskRunner instance = UnityTaskRunner.Instance;
			if (instance != null) 
			{
				UnityEngine.Object.DestroyImmediate(instance.gameObject);
			}

			// Queued exclusive entries and tracked coroutines are dropped; the tasks already
			// returned for them are not completed here.
			TaskUtil.exclusiveTasks.Clear ();
			TaskUtil.unityCoroutines.Clear ();
		}
	}
}
