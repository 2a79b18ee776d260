/*
 * Event data that carries the transaction an event refers to, fixed at construction.
 */
using System;

namespace Wellezo.Payments.IAP
{
    public class TransactionEventArgs : EventArgs
    {
        public TransactionEventArgs(Transaction transaction)
        {
            this.Transaction = transaction;
        }

        public Transaction Transaction { get; private set; }
    }
}
