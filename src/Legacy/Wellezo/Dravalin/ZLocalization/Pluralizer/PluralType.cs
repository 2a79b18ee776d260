namespace Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer
{
	/// <summary>
	/// Plural forms are plain strings. TWO and FEW must keep the same text as the "two" and "few"
	/// entries in LocalizerToken so they encode.
	/// </summary>
	public class PluralType
	{
		public const string SINGULAR = "singular";
		public const string PLURAL = "plural";

		// Polish: 1 single
		// Polish: 2, 3, 4 for inflection "few"
		// Polish: 5-21 for inflection "plural
		// Polish: 22-24 for inflection "few"
		// Polish: etc
		public const string TWO = "two";
		public const string FEW = "few";	

		public const string OTHER = "other";

		// SOME, ZERO not currently exercised
		public const string SOME = "some";
		public const string ZERO = "zero";
	}
}
