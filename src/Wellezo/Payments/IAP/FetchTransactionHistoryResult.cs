/*
 * Holds the outcome of a transaction history fetch: the first constructor stores the history list,
 * and the second passes the error to the base result and leaves TransactionsHistory null.
 */
using System.Collections.ObjectModel;
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP
{
	/// <summary>
	/// Fetch transaction history result.
	/// </summary>
	public class FetchTransactionHistoryResult : Result
    {
		public FetchTransactionHistoryResult(ReadOnlyCollection<TransactionHistory> transactionHistory)
        {
            TransactionsHistory = transactionHistory;
        }

        public FetchTransactionHistoryResult(ErrorInfo fetchError)
            : base(fetchError)
        {
            
        }

        public ReadOnlyCollection<TransactionHistory> TransactionsHistory { get; private set; }
    }
}
