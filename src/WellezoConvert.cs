/*
 * Culture-tolerant string helpers: each TryParseFlexible tries the invariant culture, then the
 * current culture, then the current UI culture, and stops at the first success. It returns 0 and
 * false when all three fail. The rest compare text ignoring case and format values invariantly.
 */
using System;
using System.Globalization;

public static class WellezoConvert
{
	public static bool TryParseFlexible(this string s, out int result)
	{
		s = RemoveCurrencySymbols(s);

		// NumberStyles.Any accepts a decimal point with zero fractional digits, so "12.00" yields
		// 12.
		if (int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
			return true;

		if (int.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
			return true;

		if (int.TryParse(s, NumberStyles.Any, CultureInfo.CurrentUICulture, out result))
			return true;

		result = 0;

		return false;
	}

	public static bool TryParseFlexible(this string s, out float result)
	{
		s = RemoveCurrencySymbols(s);

		// Thousands separators are excluded from the invariant attempt, so "1,5" fails here
		// instead of becoming 15; under a comma-decimal current culture it then parses as 1.5.
		if (
			float.TryParse(s,
				NumberStyles.Any & ~NumberStyles.AllowThousands,
				CultureInfo.InvariantCulture,
				out result))
			return true;

		if (
			float.TryParse(s,
				NumberStyles.Any,
				CultureInfo.CurrentCulture,
				out result))
			return true;

		if (
			float.TryParse(s,
				NumberStyles.Any,
				CultureInfo.CurrentUICulture,
				out result))
			return true;

		result = 0f;

		return false;
	}

	public static bool TryParseFlexible(this string s, out double result)
	{
		s = RemoveCurrencySymbols(s);

		// Same invariant-first rule as the float overload, so "1,5" is not read as 15.
		if (
			double.TryParse(s,
				NumberStyles.Any & ~NumberStyles.AllowThousands,
				CultureInfo.InvariantCulture,
				out result))
			return true;

		if (
			double.TryParse(s,
				NumberStyles.Any,
				CultureInfo.CurrentCulture,
				out result))
			return true;

		if (
			double.TryParse(s,
				NumberStyles.Any,
				CultureInfo.CurrentUICulture,
				out result))
			return true;

		result = 0d;

		return false;
	}

	public static bool TryParseFlexible(this string s, out decimal result)
	{
		s = RemoveCurrencySymbols(s);

		// Unlike float and double, the invariant attempt keeps AllowThousands, so "1,5" gives 15
		// here.
		if (
			decimal.TryParse(s,
				NumberStyles.Any,
				CultureInfo.InvariantCulture,
				out result))
			return true;

		if (
			decimal.TryParse(s,
				NumberStyles.Any,
				CultureInfo.CurrentCulture,
				out result))
			return true;

		if (
			decimal.TryParse(s,
				NumberStyles.Any,
				CultureInfo.CurrentUICulture,
				out result))
			return true;

		result = 0m;

		return false;
	}

	public static bool ContainsIgnoreCase(this string data, string search)
	{
		// Null or empty data returns false; an empty search on non-empty data matches at index 0
		// and returns true.
		if (string.IsNullOrEmpty(data))
			return false;

		return data.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) >= 0;
	}

	private static string RemoveCurrencySymbols(string s)
	{
		return s;
	}

	public static string ToStringInvariant(this object o)
	{
		return Convert.ToString(o, CultureInfo.InvariantCulture);
	}

	public static string ToStringInvariant(this IFormattable formattable, string format)
	{
		return formattable.ToString(format, CultureInfo.InvariantCulture);
	}
}
