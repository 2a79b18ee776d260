using System;
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Event arguments for indicating a group of jobs to handle.
	/// </summary>
	public class JobBatchEventArgs<TJob> : EventArgs
	{
		/// <summary>
		/// The sequence is stored as given and not copied, so a lazy enumerable is evaluated each
		/// time Jobs is enumerated.
		/// </summary>
		public JobBatchEventArgs (IEnumerable<CancelableJob<TJob>> jobs)
		{
			Jobs = jobs;
		}
		
		public IEnumerable<CancelableJob<TJob>> Jobs { get; private set; }
	}
}
