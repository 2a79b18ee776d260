/*
 * Represents one store transaction and decides what follows once its state is set. Save is the
 * entry point. A completed transaction is first checked by the purchase service, and the reply
 * decides whether it stays completed, becomes failed, or goes back on the transaction queue for a
 * retry. Other states skip validation. PostSave then raises the purchaser event that matches the
 * state and updates the stored purchase requests: cancelled ones are deleted and failed ones are
 * flagged. Transactions are identified by TransactionId alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wellezo.Payments.IAP.Impl;
using Wellezo.Core.JsonUtil;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Payments.IAP;
using Wellezo.Core.ZLogger;
using Wellezo.Dravalin.Services.Log;
using Wellezo.Dravalin.Services.Track;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Payments.IAP
{
    public abstract class Transaction : IEquatable<Transaction>
    {
        private TransactionQueueBase transactionQueue;
        private readonly ILogService logService;
        private readonly ITrackService trackService;

        public int RetryCount;

        #region Constructor
        public Transaction(TransactionQueueBase transactionQueue, InAppPurchaser inAppPurchaser, InAppPurchaseServiceBase inAppPurchaseService, ITrackService trackService, PurchaseRequests purchaseRequests, ILogService logService)
        {
            this.transactionQueue = transactionQueue;
            this.InAppPurchaser = inAppPurchaser;
            this.InAppPurchaseService = inAppPurchaseService; //for in-game validation. 
            this.PurchaseRequests = purchaseRequests;
            this.logService = logService;
            this.trackService = trackService;
        }
        #endregion

        #region Public Members
        public InAppPurchaser InAppPurchaser { get; private set; }
        public InAppPurchaseServiceBase InAppPurchaseService  { get; private set; }
        public PurchaseRequests PurchaseRequests  { get; private set; }

        public string RequestId { get; set; }
        public PurchasableItem PurchasableItem { get; set; }
        public string ProductId { get; set; }
        public string TransactionId { get; set; }
        public TransactionState State { get; set; }
        public string ReceiptData { get; set; }
        public string Date { get; set; }
        public Dictionary<string, object> Metadata { get; set; }

        [Obsolete("Transaction.Status is deprecated, as it duplicates the functionality of Transaction.Error.")]
        public InAppPurchaseStatus Status { get; set; }
        /// <summary>
        /// Null until an error is recorded; in the code here, it is set together with ErrorMessage
        /// only when the server rejects the receipt.
        /// </summary>
        public TransactionError? Error { get; internal set; }

        public string ErrorMessage { get; internal set; }
        public string RecoveryMessage { get; internal set; }

        public enum TransactionError {
            NotInitialized           = -1000,
            RiskScreenFailed         = -3000,
            PurchaseAlreadyInProgress= -3100,
            PurchasableItemNotFound  = -3200,
            ReceiptValidationError   = -4000,
            PurchaseError            = -5000
        }

        /// <summary>
        /// Unknown is 0, the default, so a transaction stays Unknown until State is assigned.
        /// </summary>
        public enum TransactionState
        {
            Unknown = 0,
            Failed,
            Pending,
            PendingApproval,
            Cancelled,
            Completed
        }
        #endregion

        #region Methods
        /// <summary>
        /// Raises at most one purchaser event for the current state, then updates the persisted
        /// purchase requests. Pending and Unknown raise nothing and leave the requests untouched.
        /// The event is raised before the request store changes.
        /// </summary>
        protected void PostSave()
        {
            switch (State)
            {
                case TransactionState.Cancelled:
                    InAppPurchaser.OnPurchaseCancelledEvent(this);
                    break;
                case TransactionState.Failed:
                    InAppPurchaser.OnPurchaseFailedEvent(this);
                    break;
                case TransactionState.PendingApproval:
                    InAppPurchaser.OnPurchasePendingApprovalEvent(this);
                    break;
                case TransactionState.Completed:
                    InAppPurchaser.OnPurchaseCompletedEvent(this);
                    break;
                case TransactionState.Pending:
                default:
                    // All other states we don't log any event
                    break;
            }

            if (State == TransactionState.Cancelled)
            {
                // Purchase request is no longer in-progress, so remove it from the list of pending requests.
                PurchaseRequests.DeleteById(RequestId);
            }
            else if (State == TransactionState.Failed)
            {
                // This purchase request has failed, mark it so we can try again later.
                var purchaseRequest = PurchaseRequests.FindById(RequestId);
                // A failed transaction whose request is not in the store changes nothing.
                // Otherwise the flag is saved at once, which lets a later Load drop the request
                // once it is older than the expiry window.
                if (purchaseRequest != null)
                {
                    purchaseRequest.Failed = true;
                    PurchaseRequests.Save();
                }
            }
        }

        /// <summary>
        /// This method validates and saved the transaction based on platform and state.
        /// </summary>
        public virtual Task Save()
        {
            // Only completed transactions are validated. Every other state goes straight to
            // PostSave at the end and returns an already completed task.
            if (State == TransactionState.Completed)
            {
                trackService.LogCount(
                    "inAppPurchase",
                    1, new Taxonomy("purchase", "validation_started", ProductId),
                    RequestId
                );
                //Transaction is completed, but need to check if validation is enabled.
                return InAppPurchaseService.Validate(this).Callback((validateTask) =>
                {
                    System.Exception exception = null;
                    // A fault or cancellation is turned into an exception, so it takes the same
                    // retry path below as errors thrown while reading the response.
                    if (validateTask.IsFaulted)
                    {
                        // Takes the first inner exception out of the task's AggregateException, so
                        // the logs show the underlying error.
                        exception = validateTask.Exception.InnerException;
                    }
                    else if (validateTask.IsCanceled)
                    {
                        exception = new TaskCanceledException(validateTask);
                    }
                    else
                    {
                        try
                        {
                            var response = validateTask.Result.Response;

                            // An unsuccessful call or an empty response means validation could not
                            // be done, not that the receipt is bad. The transaction keeps its
                            // Completed state, raises a warning and is queued for a retry.
                            if (!validateTask.Result.IsSuccessful || response.Count == 0)
                            {
                                //We could not complete validation due to 3rd party Payout service. Enqueue this transaction and retry later.
                                trackService.LogCount(
                                    "inAppPurchase",
                                    1, new Taxonomy("purchase", "validation_failed", ProductId, "Empty response"),
                                    RequestId
                                );
                                logService.Log("warn", new Dictionary<string, string> {
                                    {"code", "transaction_validation_could_not_complete"},
                                    {"message", "server_validation_could_not_complete"},
                                    {"transaction_id", TransactionId }
                                });

                                InAppPurchaser.OnPurchaseWarningEvent(this, "Empty validation response.");

                                // Since all retryable transactions are fetched in a seperate call, we don't need to explicitly add this to Retryable list.
                                transactionQueue.Enqueue(this);
                                // Returning here skips both PostSave and the exception block, so
                                // no completed or failed event is raised for this attempt.
                                return;
                            }
                            else if (!response.GetBool("status"))
                            {
                                var serializedValidationResponse = Json.Serialize(validateTask.Result.Response);
                                trackService.LogCount(
                                    "inAppPurchase",
                                    1, new Taxonomy("purchase", "validation_failed", ProductId, serializedValidationResponse),
                                    RequestId
                                );
                                Log<Transaction>.Error("Server receipt validation failed for transactionId={0}.  Response={1}", TransactionId, serializedValidationResponse);

                                logService.Log("error", new Dictionary<string, string> {
                                    {"code", "transaction_validation_failure"},
                                    {"message", "server_validation_failed"},
                                    {"transaction_id", TransactionId },
                                    {"response", serializedValidationResponse }
                                }).IgnoreErrors();

                                this.State = TransactionState.Failed;
                                this.Error = TransactionError.ReceiptValidationError;
                                this.ErrorMessage = "Server receipt validation failed";
                                // The deprecated Status is filled as well, so code still reading
                                // it sees the same outcome as Error.
                                this.Status = InAppPurchaseStatus.ReceiptValidationError;
                            }
                            else
                            {
                                // The state is already Completed here. Both outcomes go on to the
                                // single PostSave call below.
                                this.State = TransactionState.Completed;
                            }

                            // PostSave runs inside the try, so an exception thrown by an event
                            // handler is caught as well and sends the transaction to the retry
                            // queue.
                            PostSave();
                        }
                        catch (System.Exception e)
                        {
                            exception = e;
                        }
                    }

                    // Any exception is logged, raises a warning and requeues the transaction,
                    // including one from a faulted or cancelled validation. State is not changed
                    // on this path.
                    if (exception != null)
                    {
                        trackService.LogCount(
                            "inAppPurchase",
                            1, new Taxonomy("save_transaction", "failed", ProductId, exception.Message)
                        );
                        Log<Transaction>.Error(exception, "Error saving transaction");

                        logService.Log("error", new Dictionary<string, string> {
                            {"code", "saving_transaction_failure"},
                            {"exception_type", exception.GetType().FullName},
                            {"message", exception.Message},
                            {"stacktrace", exception.StackTrace},
                            {"transaction_id", TransactionId},
                            {"product_id", ProductId}
                        }).IgnoreErrors();

                        InAppPurchaser.OnPurchaseWarningEvent(this, "Exception during validation.");
                        
                        // Since all retryable transactions are fetched in a seperate call, we don't need to explicitly add this to Retryable list.
                        transactionQueue.Enqueue(this);
                    }
                });
            }

            //Transaction was either failed/cancelled, so just log event.
            PostSave();
            return Task.CompletedTask;
        }

        #region Purchase Request
        /// <summary>
        /// Called when (if) a game implements Load
        /// </summary>
        /// <param name="request">Purchase request.</param>
        public void SetPurchaseRequest(PurchaseRequest request)
        {
            // A null request leaves the transaction unchanged. ProductId is not copied, so it
            // keeps whatever value it already had.
            if (request != null)
            {
                this.RequestId = request.RequestId;
                this.PurchasableItem = request.PurchasableItem;
                this.Metadata = request.Metadata;

            }
        }
        #endregion
        #endregion

        #region Operators
        /// <summary>
        /// Defers to the typed Equals, so two transactions are equal exactly when their
        /// TransactionId strings match.
        /// </summary>
        public override bool Equals(object obj)
        {
            Transaction transaction = obj as Transaction;
            if (transaction == null)
            {
                return false;
            }
            return this.Equals(transaction);
        }

        public override int GetHashCode()
        {
            // Null ids hash to 0, in step with Equals, which treats two null ids as equal.
            if (TransactionId == null)
            {
                return 0;
            }
            return TransactionId.GetHashCode();
        }

        public bool Equals(Transaction other)
        {
            if (other == null)
            {
                return false;
            }
            // Ids are compared by value, and two null ids are equal.
            return string.Equals(this.TransactionId, other.TransactionId);
        }

        public override string ToString()
        {
            return string.Format("[RequestId={0}, PurchasableItem={1}, ProductId={2}, TransactionId={3}, State={4}]", RequestId, PurchasableItem, ProductId, TransactionId, State);
        }
        #endregion
    }
}
