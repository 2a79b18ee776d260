using System;
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Gathers jobs and hands them on in batches, paced by a heart beat. A batch goes out once its
	/// first job has waited BatchDelayMilliseconds (or at once through SendBatchImmediately), with
	/// at most MaxConcurrentBatches out at a time. Before a batch goes out, OnBeforeBatch may
	/// cancel some of its jobs; those are dropped. The send reports back whether to retry: a
	/// counted retry puts the jobs back at the front after RetryDelaySeconds, and after
	/// MaxRetries of them the jobs are dropped; an uncounted retry (e.g. offline) only waits.
	/// </summary>
	public class Batcher<TJob> : IDisposable
	{
		private readonly IHeartBeat heartBeat;
		private readonly RunJobRetryTypeDelegate<TJob> runJobs;
		private readonly BatcherSettings settings;
		private readonly LinkedList<TJob> queue = new LinkedList<TJob>();
		private int batchesInFlight;
		private int retries;
		private float firstJobTime;
		private float notBefore;
		private bool disposed;

		public Batcher(IHeartBeat heartBeat, RunJobRetryTypeDelegate<TJob> runJobs, BatcherSettings settings)
		{
			this.heartBeat = heartBeat;
			this.runJobs = runJobs;
			this.settings = settings;
			this.heartBeat.HeartBeat += OnHeartBeat;
		}

		/// <summary>
		/// Raised with a batch's jobs just before it goes out; a handler may cancel jobs.
		/// </summary>
		public event EventHandler<JobBatchEventArgs<TJob>> OnBeforeBatch;

		/// <summary>
		/// Raised for each job dropped: queue full, retries used up, or canceled.
		/// </summary>
		public event EventHandler<JobDroppedEventArgs<TJob>> OnJobDropped;

		/// <summary>
		/// Queues a job; when the queue is full the oldest waiting job is dropped.
		/// </summary>
		public void Add(TJob job)
		{
			if (disposed)
			{
				return;
			}
			if (queue.Count == 0)
			{
				firstJobTime = TimeUtil.CurrentTime;
			}
			queue.AddLast(job);
			while (queue.Count > settings.MaxQueuedJobs)
			{
				TJob oldest = queue.First.Value;
				queue.RemoveFirst();
				RaiseDropped(oldest, JobDroppedCause.QueueSizeExceeded, null);
			}
		}

		/// <summary>
		/// Sends the waiting jobs now, without waiting for the batch delay or a retry delay, if a
		/// batch may go out.
		/// </summary>
		public void SendBatchImmediately()
		{
			TrySend(true);
		}

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				heartBeat.HeartBeat -= OnHeartBeat;
			}
		}

		private void OnHeartBeat()
		{
			TrySend(false);
		}

		private void TrySend(bool immediately)
		{
			if (disposed || queue.Count == 0 || batchesInFlight >= settings.MaxConcurrentBatches)
			{
				return;
			}

			float now = TimeUtil.CurrentTime;
			if (!immediately && (now < notBefore || (now - firstJobTime) * 1000f < settings.BatchDelayMilliseconds))
			{
				return;
			}

			var batch = new List<CancelableJob<TJob>>(queue.Count);
			foreach (var job in queue)
			{
				batch.Add(new CancelableJob<TJob>(job));
			}
			queue.Clear();

			if (OnBeforeBatch != null)
			{
				OnBeforeBatch(this, new JobBatchEventArgs<TJob>(batch));
			}

			var jobs = new List<TJob>(batch.Count);
			foreach (var cancelable in batch)
			{
				if (cancelable.IsCanceled)
				{
					RaiseDropped(cancelable.Job, JobDroppedCause.Canceled, cancelable.CancelReason);
				}
				else
				{
					jobs.Add(cancelable.Job);
				}
			}
			if (jobs.Count == 0)
			{
				return;
			}

			batchesInFlight++;
			bool reported = false;
			runJobs(jobs, retryType =>
			{
				if (reported)
				{
					return;
				}
				reported = true;
				batchesInFlight--;
				OnBatchDone(jobs, retryType);
			});
		}

		private void OnBatchDone(List<TJob> jobs, BatchRetryType retryType)
		{
			if (retryType == BatchRetryType.None)
			{
				retries = 0;
				return;
			}

			if (retryType == BatchRetryType.CountedRetry && ++retries > settings.MaxRetries)
			{
				retries = 0;
				foreach (var job in jobs)
				{
					RaiseDropped(job, JobDroppedCause.MaxRetriesReached, null);
				}
				return;
			}

			// The jobs go back in front of any added meanwhile, in their old order.
			for (int i = jobs.Count - 1; i >= 0; --i)
			{
				queue.AddFirst(jobs[i]);
			}
			firstJobTime = TimeUtil.CurrentTime;
			notBefore = firstJobTime + settings.RetryDelaySeconds;
		}

		private void RaiseDropped(TJob job, JobDroppedCause cause, string reason)
		{
			if (OnJobDropped != null)
			{
				OnJobDropped(this, new JobDroppedEventArgs<TJob>(job, cause, reason));
			}
		}
	}
}
