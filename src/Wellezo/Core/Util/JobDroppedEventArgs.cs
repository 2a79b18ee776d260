using System;
using Wellezo.Core.Util;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Event arguments for indicating what happens with the dropped job and the reason for cancelling.
	/// </summary>
	public class JobDroppedEventArgs<TJob> : EventArgs
	{
		/// <summary>
		/// CancelReason defaults to null when no reason is given.
		/// </summary>
		public JobDroppedEventArgs (TJob job, JobDroppedCause cause, string cancelReason = null)
		{
			this.Job = job;
			this.Cause = cause;
			this.CancelReason = cancelReason;
		}
		
		public TJob Job { get; private set; }
		public JobDroppedCause Cause { get; private set; }
		public string CancelReason { get; private set; }
	}
}
