using System;
using System.Globalization;
using System.Text;

/// <summary>
/// Unix time in seconds and milliseconds, day boundaries, and durations written as short strings
/// ("1d 4h", "12m 5s").
/// </summary>
public static class SVTime
{
	public const int SECONDS_PER_MINUTE = 60;
	public const int SECONDS_PER_HOUR = 60 * SECONDS_PER_MINUTE;
	public const int SECONDS_PER_DAY = 24 * SECONDS_PER_HOUR;

	public const int SecondsPerMinute = SECONDS_PER_MINUTE;
	public const int SecondsPerHour = SECONDS_PER_HOUR;

	/// <summary>
	/// How a duration is cut into segments.
	/// </summary>
	public enum TimeFormat
	{
		ALL_TIME_SEGMENTS,
		ONLY_TWO_TIME_SEGMENTS
	}

	/// <summary>
	/// The start of Unix time, in UTC.
	/// </summary>
	public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Seconds since the epoch, now.
	/// </summary>
	public static long CurrentUnix()
	{
		return (long)(DateTime.UtcNow - Epoch).TotalSeconds;
	}

	/// <summary>
	/// Milliseconds since the epoch, now.
	/// </summary>
	public static long CurrentUnixMS()
	{
		return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
	}

	private static readonly System.Collections.Generic.Dictionary<string, long> _featureOffsets = new System.Collections.Generic.Dictionary<string, long>();

	/// <summary>
	/// The time a feature runs on: the current Unix time moved by the feature's clock offset (none
	/// unless one was set).
	/// </summary>
	public static long CurrentUnixWithFeatureOffset(string feature)
	{
		long offset;
		return CurrentUnix() + (feature != null && _featureOffsets.TryGetValue(feature, out offset) ? offset : 0L);
	}

	/// <summary>
	/// Moves a feature's clock by the given seconds from the current time (0 puts it back).
	/// </summary>
	public static void SetFeatureOffset(string feature, long seconds)
	{
		_featureOffsets[feature] = seconds;
	}

	/// <summary>
	/// Seconds from now until the given Unix time; negative once it has passed.
	/// </summary>
	public static float SecondsUntil(this long unixTimestamp)
	{
		return unixTimestamp - CurrentUnix();
	}

	/// <summary>
	/// Seconds until the given Unix time, on the feature's clock.
	/// </summary>
	public static float SecondsUntilWithFeatureOffset(string feature, long unixTimestamp)
	{
		return unixTimestamp - CurrentUnixWithFeatureOffset(feature);
	}

	/// <summary>
	/// True once the given Unix time has passed.
	/// </summary>
	public static bool beyondTimestamp(long unixTimestamp)
	{
		return CurrentUnix() > unixTimestamp;
	}

	/// <summary>
	/// The Unix time of a date written as text.
	/// </summary>
	public static long getTimestamp(string date)
	{
		DateTime parsed = DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		return (long)(parsed - Epoch).TotalSeconds;
	}

	/// <summary>
	/// The local date and time of a Unix time.
	/// </summary>
	public static DateTime UnixTimeStampToDateTime(long unixTimestamp)
	{
		return Epoch.AddSeconds(unixTimestamp).ToLocalTime();
	}

	/// <summary>
	/// The local date and time of a Unix time.
	/// </summary>
	public static DateTime ToLocalDateTime(long unixTimestamp)
	{
		return UnixTimeStampToDateTime(unixTimestamp);
	}

	/// <summary>
	/// The Unix time of the start of the local day holding the given Unix time.
	/// </summary>
	public static long DayStartSeconds(long unixTimestamp)
	{
		DateTime day = UnixTimeStampToDateTime(unixTimestamp).Date;
		return (long)(day.ToUniversalTime() - Epoch).TotalSeconds;
	}

	/// <summary>
	/// The Unix time of the start of today.
	/// </summary>
	public static long DayStartSeconds()
	{
		return DayStartSeconds(CurrentUnix());
	}

	/// <summary>
	/// The Unix time of the end of today (the start of tomorrow).
	/// </summary>
	public static long DayEndSeconds()
	{
		return DayStartSeconds() + SECONDS_PER_DAY;
	}

	/// <summary>
	/// A Unix time as its month and day, "Mar 7".
	/// </summary>
	public static string UnixTimestampAsMonthDayString(long unixTimestamp)
	{
		return UnixTimeStampToDateTime(unixTimestamp).ToString("MMM d", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A duration with every segment it has, "1d 4h 3m 2s".
	/// </summary>
	public static string SecondsAsFormattedString(long seconds)
	{
		return SecondsAsFormattedString(seconds, 4, "dhms%");
	}

	/// <summary>
	/// A duration in at most the given number of segments, "1d 4h".
	/// </summary>
	public static string SecondsAsFormattedString(long seconds, int maxSegments)
	{
		return SecondsAsFormattedString(seconds, maxSegments, "dhms%");
	}

	/// <summary>
	/// A duration cut as the format says.
	/// </summary>
	public static string SecondsAsFormattedString(long seconds, TimeFormat format, string units)
	{
		return SecondsAsFormattedString(seconds, format == TimeFormat.ONLY_TWO_TIME_SEGMENTS ? 2 : 4, units);
	}

	/// <summary>
	/// The same for a duration held as an int, as in duration.SecondsAsFormattedString(2, "dhms%").
	/// </summary>
	public static string SecondsAsFormattedString(this int seconds, int maxSegments, string units)
	{
		return SecondsAsFormattedString((long)seconds, maxSegments, units);
	}

	/// <summary>
	/// A duration in at most maxSegments segments, from the largest, of the units the letters name
	/// (d, h, m, s); the last unit is rounded down. A zero or negative duration is "0" of the
	/// smallest unit.
	/// </summary>
	public static string SecondsAsFormattedString(long seconds, int maxSegments, string units)
	{
		if (string.IsNullOrEmpty(units))
		{
			units = "dhms";
		}
		char[] letters = { 'd', 'h', 'm', 's' };
		long[] sizes = { SECONDS_PER_DAY, SECONDS_PER_HOUR, SECONDS_PER_MINUTE, 1 };
		long left = Math.Max(0L, seconds);
		StringBuilder text = new StringBuilder();
		int segments = 0;
		char smallest = 's';
		for (int i = 0; i < letters.Length; i++)
		{
			if (units.IndexOf(letters[i]) < 0)
			{
				continue;
			}
			smallest = letters[i];
			long count = left / sizes[i];
			if (count <= 0 || segments >= maxSegments)
			{
				if (segments > 0)
				{
					// Segments run on from the largest one, so a gap ends the string.
					segments = maxSegments;
				}
				continue;
			}
			left -= count * sizes[i];
			if (text.Length > 0)
			{
				text.Append(' ');
			}
			text.Append(count.ToString(CultureInfo.InvariantCulture)).Append(letters[i]);
			segments++;
		}
		if (text.Length == 0)
		{
			text.Append('0').Append(smallest);
		}
		return text.ToString();
	}
}
