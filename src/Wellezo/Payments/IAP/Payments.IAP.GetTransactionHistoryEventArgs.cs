/*
 * Result object for a transaction history query in the deprecated coroutine-based API. A private
 * constructor makes the static factories the only way to build one. Each factory logs a
 * deprecation warning through LogOnce and then sets Status. A success result also holds the
 * history list, and a failure result also holds an error message.
 */
using System;
using System.Collections.ObjectModel;

namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Here for backward compatibility.
    /// </summary>
    [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
    public class GetTransactionHistoryEventArgs : EventArgs
    {
        /// <summary>
        /// Private, so instances come only from CreateSuccess or CreateFailure.
        /// </summary>
        private GetTransactionHistoryEventArgs() { }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public InAppPurchaseStatus Status { get; private set; }
        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public string ErrorMessage { get; private set; }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public ReadOnlyCollection<TransactionHistory> TransactionsHistory { get; private set; }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public static GetTransactionHistoryEventArgs CreateSuccess(ReadOnlyCollection<TransactionHistory> transactionsHistory)
        {
            Wellezo.Core.ZLogger.Log<GetTransactionHistoryEventArgs>.LogOnce(Wellezo.Core.ZLogger.LogLevel.Warn, "DEPRECATED: GetTransactionHistoryEventArgs.CreateSuccess");

            // A success result leaves ErrorMessage null, and the collection is stored as given.
            return new GetTransactionHistoryEventArgs() { Status = InAppPurchaseStatus.Success, TransactionsHistory = transactionsHistory };
        }

        [Obsolete("The coroutine-based API for IAP has been deprecated.  Please use InAppPurchaserBase instead.")]
        public static GetTransactionHistoryEventArgs CreateFailure(InAppPurchaseStatus status, string errorMessage)
        {
            Wellezo.Core.ZLogger.Log<GetTransactionHistoryEventArgs>.LogOnce(Wellezo.Core.ZLogger.LogLevel.Warn, "DEPRECATED: GetTransactionHistoryEventArgs.CreateFailure");

            // A failure result leaves TransactionsHistory null, so readers should test Status
            // before reading the list. The caller supplies the status value, and it is not checked
            // here.
            return new GetTransactionHistoryEventArgs() { Status = status, ErrorMessage = errorMessage };
        }
    }
}
