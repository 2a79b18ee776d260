using System;
using System.Globalization;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	/// <summary>
	/// Writes numbers the way the current locale groups them ("12,345" in en_US, "12.345" in
	/// de_DE).
	/// </summary>
	public static class LocaleFormatter
	{
		static CultureInfo Culture
		{
			get
			{
				ILocalizer localizer = ZLoc.instance;
				return (localizer != null && localizer.Locale != null) ? localizer.Locale.CultureInfo : CultureInfo.InvariantCulture;
			}
		}

		public static string formatNumber(this int value, string format = "number", bool abbreviate = false)
		{
			return formatNumber((long)value, format, abbreviate);
		}

		public static string formatNumber(this long value, string format = "number", bool abbreviate = false)
		{
			return value.ToString("#,0", Culture);
		}

		/// <summary>
		/// Whole values are written as integers; others keep up to two decimals.
		/// </summary>
		public static string formatNumber(this double value, string format = "number", bool abbreviate = false)
		{
			return value.ToString("#,0.##", Culture);
		}
	}
}
