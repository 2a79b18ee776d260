/*
 * Collects transactions whose save must be retried and resaves them in batches on a timer. Start
 * schedules the first pass after an initial delay, and each Process pass drains the queue and then
 * schedules the next. A generation counter makes timers left over from an earlier Start do
 * nothing. Enqueue counts retries per transaction and marks a transaction failed, instead of
 * queuing it, once the limit is reached.
 */
using System;
using System.Collections.Generic;
using Wellezo.Core.JsonUtil;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Core.ZLogger;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;
using Wellezo.Core.UnityUtil;

namespace Wellezo.Payments.IAP.Impl
{
	/// <summary>
	/// Holds transactions that still have to be saved and retries them periodically.
	/// </summary>
	public class TransactionQueue : TransactionQueueBase
	{
		#region Members
		private Queue<Transaction> queue;
		private InAppPurchaseSettings settings;
		private readonly ILogService logService;
		private ITrackService trackService;
		private bool isRunning;
		/// <summary>
		/// Bumped on each Start, so timers scheduled before a restart see a stale value and skip
		/// Process. Without it, a Stop followed by a Start would run two timer chains.
		/// </summary>
		private int runGeneration;
		private object lockObject = new object();
		#endregion
		
		#region Methods
		public TransactionQueue(InAppPurchaseSettings settings,
		                        ILogService logService,
		                        ITrackService trackService) 
		{
			this.queue = new Queue<Transaction>();
			this.settings = settings;
			this.logService = logService;
			this.trackService = trackService;
		}
		
		public override void Start()
		{
			if(!isRunning)
			{
				isRunning = true;
				runGeneration++;
				int generation = runGeneration;
				// The first pass waits for TransactionRetryInitialDelay rather than running
				// immediately.
				TaskUtil.Delay(settings.TransactionRetryInitialDelay, settings.ThreadDispatcher).Callback(delayTask => 
				{
					// Start processing the queue after customer-provided interval
					if(generation == runGeneration)
					{
						Process();
					}
				});
			}
		}
		
		/// <summary>
		/// Only clears the flag. The next timer then returns early from Process without
		/// rescheduling, which ends the chain. Calling Stop while stopped logs a warning.
		/// </summary>
		public override void Stop()
		{
			if(isRunning)
			{
				isRunning = false;
			}
			else
			{
				logService.Log("warn", new Dictionary<string, string>() { { "code", "stop_transaction_queue_failed" }, { "message", "transaction_queue_was_not_started" } }).IgnoreErrors();
			}
		}

		public override void Enqueue(Transaction transaction)
		{
			// The count rises before the check. Starting from a count of 0 with
			// TransactionMaxRetries set to 3, the third Enqueue of the same transaction marks it
			// failed, so it is queued at most twice.
			transaction.RetryCount++;
			if(transaction.RetryCount >= settings.TransactionMaxRetries)
			{
				trackService.LogCount("inAppPurchase", 1, new Wellezo.Dravalin.Services.Track.Taxonomy("save_transaction", "max_retries_exceeded", transaction.ProductId));
				logService.Log("warn", new Dictionary<string, string>() { { "code", "saving_transaction_permanent_failure" }, { "message", "maximum_retries_exceeded" } }).IgnoreErrors();
				transaction.State = Transaction.TransactionState.Failed;
				transaction.Error = Transaction.TransactionError.ReceiptValidationError;
				transaction.ErrorMessage = "Transaction validate max retries exceeded";
				// The failed state goes to Save directly instead of being queued again.
				transaction.Save();
				return;
			}

			bool wasFound = false;

			lock (lockObject)
			{
				// Queue.Contains compares with Equals, so by default the same instance is never
				// queued twice; its retry count has still been increased.
				if (queue.Contains(transaction))
				{
					wasFound = true;
				}
				else
				{
					queue.Enqueue(transaction);
				}
			}

			if (wasFound)
			{
				logService.Log("warn", new Dictionary<string, string>() { { "code", "transaction_queue_enqueue_failed" }, { "message", "transaction_is_already_in_queue" } }).IgnoreErrors();
			}

		}
		
		public override void Process()
		{
			if(!isRunning)
			{
				return;
			}

			// The next pass is scheduled only after the current batch has been resaved, so with a
			// 30-second interval the gap is measured from the end of a pass.
			RetryTransactionsInQueue();
			
			int generation = runGeneration;
			//trigger process after delay
			TaskUtil.Delay(settings.TransactionRetryInterval, settings.ThreadDispatcher).Callback(delayTask => 
			{
				if(generation == runGeneration)
				{
					Process();
				}
			});
		}

		private void RetryTransactionsInQueue()
		{
			Queue<Transaction> pendingTransactions;
			lock (lockObject)
			{
				// The batch is copied and the queue cleared under the lock, then saved outside it.
				// Enqueue calls made while saving, including any from Save, land in the queue for
				// the next pass rather than in this batch.
				pendingTransactions = new Queue<Transaction>(queue);
				queue.Clear();
			}

			while (pendingTransactions.Count > 0)
			{
				Transaction transaction = pendingTransactions.Dequeue();
				transaction.Save();
			}
		}
		#endregion
	}
}
