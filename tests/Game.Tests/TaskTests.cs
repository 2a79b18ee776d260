using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Wellezo.Core.Tasks;
using Wellezo.Core.UnityUtil;
using Xunit;

/// <summary>
/// The task rules the maker SDK's services rest on: exclusive work runs one entry at a time in
/// call order, continuations pass errors on, and delays finish on the engine's thread.
/// </summary>
public class TaskTests : IDisposable
{
	/// <summary>
	/// Hands out tasks that the test completes; every call through Work shares one exclusive queue
	/// (the key is the type and method name).
	/// </summary>
	class Worker
	{
		public readonly List<TaskCompletionSource<int>> Started = new List<TaskCompletionSource<int>>();

		public Task<int> Work()
		{
			var source = new TaskCompletionSource<int>();
			Started.Add(source);
			return source.Task;
		}
	}

	public TaskTests()
	{
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		TaskUtil.Cleanup();
		EngineLoop.Reset();
	}

	[Fact]
	public async Task RunExclusivelyStartsQueuedWorkOnlyWhenThePreviousFinished()
	{
		var worker = new Worker();

		Task<int> first = TaskUtil.RunExclusively<int>(worker.Work);
		Task<int> second = TaskUtil.RunExclusively<int>(worker.Work);
		Task<int> third = TaskUtil.RunExclusively<int>(worker.Work);

		// Only the head of the queue has started.
		Assert.Single(worker.Started);

		worker.Started[0].SetResult(10);
		Assert.Equal(10, await first);
		Assert.Equal(2, worker.Started.Count);
		Assert.False(second.IsCompleted);

		worker.Started[1].SetResult(20);
		worker.Started[2].SetResult(30);
		Assert.Equal(20, await second);
		Assert.Equal(30, await third);
	}

	[Fact]
	public async Task RunExclusivelyPassesAFaultToItsCallerAndStillRunsTheNext()
	{
		var worker = new Worker();

		Task<int> failing = TaskUtil.RunExclusively<int>(worker.Work);
		Task<int> next = TaskUtil.RunExclusively<int>(worker.Work);

		worker.Started[0].SetException(new InvalidOperationException("store down"));

		Assert.True(failing.IsFaulted);
		Assert.IsType<InvalidOperationException>(failing.Exception.InnerException);
		Assert.Equal(2, worker.Started.Count);
		worker.Started[1].SetResult(5);
		Assert.Equal(5, await next);
	}

	[Fact]
	public void CallbackOrForwardErrorsSkipsTheCallbackWhenTheTaskFaulted()
	{
		var source = new TaskCompletionSource<int>();
		bool called = false;
		Task<string> continued = source.Task.CallbackOrForwardErrors(task =>
		{
			called = true;
			return task.Result.ToString();
		});

		source.SetException(new TimeoutException());

		Assert.False(called);
		Assert.True(continued.IsFaulted);
		Assert.IsType<TimeoutException>(continued.Exception.InnerException);
	}

	[Fact]
	public void DelayFinishesOnTheEngineThreadThroughTheFrameLoop()
	{
		int engineThread = Thread.CurrentThread.ManagedThreadId;
		int finishedOn = -1;

		// A dispatcher of its own: the one TaskUtil caches lives on an object that an earlier
		// test's EngineLoop.Reset may have destroyed.
		Task delay = TaskUtil.Delay(TimeSpan.FromMilliseconds(20), new UnityThreadDispatcher());
		delay.Callback(t => finishedOn = Thread.CurrentThread.ManagedThreadId);

		bool done = EngineLoop.RunUntil(() =>
		{
			Thread.Sleep(1);
			return delay.IsCompleted;
		}, 2000);

		Assert.True(done);
		Assert.Equal(engineThread, finishedOn);
	}
}
