using System;
using System.Diagnostics;

namespace Wellezo.Core.Util
{
	/// <summary>
	/// Time helpers: Unix timestamps (seconds since 1970-01-01 UTC) and the current time.
	/// </summary>
	public static class TimeUtil
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private static readonly Stopwatch clock = Stopwatch.StartNew();

		/// <summary>
		/// The current time, UTC.
		/// </summary>
		public static DateTime CurrentDateTime()
		{
			return DateTime.UtcNow;
		}

		/// <summary>
		/// Seconds since this clock started; it never goes back, whatever the wall clock does.
		/// </summary>
		public static float CurrentTime
		{
			get
			{
				return (float)clock.Elapsed.TotalSeconds;
			}
		}

		/// <summary>
		/// The UTC time of a Unix timestamp in seconds.
		/// </summary>
		public static DateTime TimestampToDateTime(double timestamp)
		{
			return Epoch.AddSeconds(timestamp);
		}

		/// <summary>
		/// The Unix timestamp, in whole seconds, of a time; a local time is taken to UTC first.
		/// </summary>
		public static long DateTimeToTimestamp(DateTime dateTime)
		{
			DateTime utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
			return (long)Math.Floor((utc - Epoch).TotalSeconds);
		}
	}
}
