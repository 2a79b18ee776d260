/*
 * Splits a locale code at its first underscore and builds a CultureInfo from the code on demand.
 * That culture is cached until Code is set again.
 */
using System;
using System.Globalization;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	/// <summary>
	/// A locale read from its code, e.g. "en_US": language "en", country "US".
	/// </summary>
	public class StringLocale : ILocale
	{
		private static readonly string[] kRtlLanguages = { "ar", "he", "fa", "ur" };

		private string _code;
		private CultureInfo _cultureInfo;

		public StringLocale(string code)
		{
			Code = code;
		}

		public string Code
		{
			get { return _code; }
			set
			{
				_code = value;
				// Clearing the cache makes CultureInfo rebuild from the new code on its next read.
				_cultureInfo = null;
			}
		}

		public string Language
		{
			get
			{
				int index = _code.IndexOf('_');
				return index < 0 ? _code : _code.Substring(0, index);
			}
		}

		public string Country
		{
			get
			{
				int index = _code.IndexOf('_');
				// Country is everything after the first underscore, so "zh_Hant_TW" gives
				// "Hant_TW"; a code with no underscore has no country.
				return index < 0 ? string.Empty : _code.Substring(index + 1);
			}
		}

		public CultureInfo CultureInfo
		{
			get
			{
				if (_cultureInfo == null)
				{
					try
					{
						_cultureInfo = new CultureInfo(_code.Replace('_', '-'));
					}
					catch (CultureNotFoundException)
					{
						// An unknown culture name yields the invariant culture. That result is
						// cached too, so the lookup is not retried.
						_cultureInfo = CultureInfo.InvariantCulture;
					}
				}
				return _cultureInfo;
			}
		}

		public bool IsRtl
		{
			get { return Array.IndexOf(kRtlLanguages, Language) >= 0; }
		}
	}
}
