using System;

namespace Wellezo.Core.ZLogger
{
	/// <summary>
	/// Checks that do not belong to any one class's log.
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// Logs an error when the condition is false; the program goes on.
		/// </summary>
		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Log<Logger>.Error("Assertion failed: {0}", Environment.StackTrace);
			}
		}
	}
}
