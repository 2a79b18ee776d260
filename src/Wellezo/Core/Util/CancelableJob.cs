using System;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Object to hold a job and additional information about the cancelable status.
	/// </summary>
	public class CancelableJob<TJob>
	{
		/// <summary>
		/// A new job starts not canceled with no reason. Handlers can set both to cancel it.
		/// </summary>
		public CancelableJob (TJob job)
		{
			this.Job = job;
			this.IsCanceled = false;
			this.CancelReason = null;
		}

		/// <summary>
		/// Job.
		/// </summary>
		public TJob Job { get; private set; } 

		/// <summary>
		/// Whether the job will be canceled. Initially false when it was created.
		/// </summary>
		public bool IsCanceled { get; set; }

		/// <summary>
		/// If job was canceled, may indicate the reason of cancel.
		/// </summary>
		public string CancelReason { get; set; }
	}
}
