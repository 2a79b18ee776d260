/*
 * Declares the localization service: lookups and token builders keyed by package and key, locale
 * details, and a context that builds strings with a shared prefix, suffix and separator. T, TK and
 * TN take the same parameters as Translate, CreateToken and CreateName; TS differs from
 * CreateSilent in requiring its gender.
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	public interface ILocalizer
	{
		ILocale Locale { get;}

		string LocaleCode { get;}

		string Language { get;}

		bool LocaleIsRtl { get;}

		string T( string pkg, string key, Dictionary<string,object> replacements = null );

		/// <summary>
		/// A count of -1 is the value used when the caller passes none, here and in
		/// ILocalizerContext.token.
		/// </summary>
		ILocalizerToken TK( string pkg, string key, string attributes = null, int count = -1);

        ILocalizerToken TN( string name, string gender = null );

		ILocalizerToken TS(string gender);

		string Translate( string pkg, string key, Dictionary<string,object> replacements = null );

		ILocalizerToken CreateToken( string pkg, string key, string attributes = null, int count = -1);

		ILocalizerToken CreateName( string name, string gender = null );

		ILocalizerToken CreateSilent(string gender = null);

		bool Exists( string pkg, string key);

		string GetOriginalString( string pkg, string key);

		bool IsObject( string pkg, string key);

		object GetStringAttributes( string pkg, string key );

		ILocalizerContext Context( string value );

		string Truncate( string str, int limit, int modRange );
	}

	public interface ILocalizerContext
	{
		string get( string key, Dictionary<string,object> replacements = null );

		object token(string key, string attributes = "", int count = -1 );

		object pluralize( string key, int count );

		/// <summary>
		/// The context's name defaults its gender to "masc", while CreateName and TN default it to
		/// null.
		/// </summary>
		object name( string value, string gender = "masc" );

		string separator { get; set;}

		string suffix { get; set;}

		string prefix { get; set;}

		void reset();
	}
}
