/*
 * Defines a record of one past transaction, whose properties can be set only within the assembly,
 * and a paging request for fetching such records. A new TransactionHistoryRequest asks for page 1
 * with 100 entries per page until the caller changes either value.
 */
using System;

namespace Wellezo.Payments.IAP
{
	/// <summary>
	/// Transaction history entry.
	/// </summary>
	public class TransactionHistory
	{
	    #region Constructor
	    public TransactionHistory()
		{
		}
		#endregion

		#region Public Methods
	    public string TransactionId { get; internal set; }
	    public string ProductId { get; internal set; }
        public string os { get; internal set; }
        public DateTime TransactionDate { get; internal set; }
		#endregion
	}

    public class TransactionHistoryRequest
    {
        public TransactionHistoryRequest()
        {
            Page = 1;
            PerPage = 100;
        }

        public int Page { get; set; }

        public int PerPage { get; set; }

        public override string ToString()
        {
            return string.Format("[Page={0}, PerPage={1}]", Page, PerPage);
        }
    }
}
