/*
 * Locale details, culture and text direction, with a code that can also be set.
 */
using System.Globalization;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	public	interface ILocale
	{
		string Language { get;}
		string Country { get;}
		string Code { get; set;}
		CultureInfo CultureInfo{ get;}
		bool IsRtl{ get;}
	}
}
