using System;

namespace System.Threading.Tasks
{
	/// <summary>
	/// Options that control when and how a continuation runs.
	/// </summary>
	[Flags]
	public enum TaskContinuationOptions
	{
		None = 0,
		PreferFairness = 1,
		LongRunning = 2,
		AttachedToParent = 4,
		/// <summary>
		/// The Not flags start at 0x10000, which leaves the low bits for scheduling options.
		/// </summary>
		NotOnRanToCompletion = 0x10000,
		NotOnFaulted = 0x20000,
		NotOnCanceled = 0x40000,
		/// <summary>
		/// Only options are unions of Not flags. For example, OnlyOnFaulted = 0x10000 | 0x40000 =
		/// 0x50000.
		/// </summary>
		OnlyOnRanToCompletion = NotOnFaulted | NotOnCanceled,
		OnlyOnFaulted = NotOnRanToCompletion | NotOnCanceled,
		OnlyOnCanceled = NotOnRanToCompletion | NotOnFaulted,
		ExecuteSynchronously = 0x80000
	}
}
