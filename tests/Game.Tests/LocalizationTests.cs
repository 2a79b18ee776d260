/*
 * Loads the zlib-compressed string packages copied beside the test assembly and configures the
 * shared localizer from them. It then checks plural-form choice per locale, counted-noun
 * substitution, number grouping and the English possessive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy.Wellezo.Dravalin.ZLocalization.Command;
using Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer;
using Legacy.Wellezo.Dravalin.ZLocalization.Serializer;
using Xunit;

/// <summary>
/// The rules the localizer rests on: the shipped string package, the plural forms of each
/// language, and counted nouns in translated text.
/// </summary>
public class LocalizationTests
{
	/// <summary>
	/// Configures ZLoc from the package the game ships for the locale, as ZLocManager does.
	/// </summary>
	static void ConfigureFromShippedPackage(string locale)
	{
		// The package files must sit in the test output folder under Resources/Localization; if
		// one is missing, File.ReadAllBytes throws.
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", locale + ".bytes");
		byte[] data = Ionic.Zlib.ZlibStream.UncompressBuffer(File.ReadAllBytes(path));
		StringPackage package = SerializerFactory.NewSerializer(null).Deserialize(System.Text.Encoding.UTF8.GetString(data));
		// Execute replaces the localizer's configuration, so the locale configured last is the one
		// later ZLoc calls use.
		new ConfigureLocalization().Execute(locale, package, null);
	}

	[Theory]
	[InlineData("en_US", 1, "singular")]
	[InlineData("en_US", 0, "plural")]
	[InlineData("en_US", 1.5, "plural")]
	[InlineData("fr_FR", 0, "singular")]
	[InlineData("fr_FR", 1.5, "singular")]
	[InlineData("fr_FR", 2, "plural")]
	[InlineData("ru_RU", 21, "singular")]
	[InlineData("ru_RU", 11, "plural")]
	[InlineData("ru_RU", 23, "few")]
	[InlineData("pl_PL", 22, "few")]
	[InlineData("pl_PL", 12, "plural")]
	[InlineData("ar_EG", 2, "two")]
	[InlineData("ar_EG", 103, "plural")]
	public void EachLanguageChoosesItsPluralForm(string locale, double count, string form)
	{
		// The count is a double, so fractional counts are covered: 1.5 is plural for en_US but
		// singular for fr_FR. For ru_RU and pl_PL, 21 and 22 must choose differently from 11 and
		// 12.
		IPluralizer pluralizer = PluralizerFactory.NewPluralizer(new StringLocale(locale));
		Assert.Equal(form, pluralizer.DeterminePluralType(count));
	}

	[Fact]
	public void CountedNounsTakeTheFormTheirCountNeeds()
	{
		ConfigureFromShippedPackage("en_US");

		string one = ZLoc.T2("App", "doober_positive", "count", 1, "thing", ZLoc.TK("Item", "coin_name", string.Empty, 1));
		string five = ZLoc.T2("App", "doober_positive", "count", 5, "thing", ZLoc.TK("Item", "coin_name", string.Empty, 5));

		// Both strings come from the shipped en_US text for doober_positive and coin_name, so
		// editing that text changes these expectations.
		Assert.Equal("+1 coin", one);
		Assert.Equal("+5 coins", five);
	}

	[Fact]
	public void NumbersFollowTheLocaleAndPossessivesTheEnglishRule()
	{
		ConfigureFromShippedPackage("en_US");
		// formatNumber groups thousands with a comma under en_US, so 12345 becomes "12,345".
		Assert.Equal("12,345", 12345.formatNumber());
		Assert.Equal("Farmers'", new Legacy.Wellezo.Dravalin.ZLocalization.Substituter.EnglishSubstituter().MakePossessive("Farmers"));

		// Reconfiguring switches every later ZLoc lookup to the French package, and the LocaleCode
		// check confirms the switch.
		ConfigureFromShippedPackage("fr_FR");
		Assert.Equal("Erreur", ZLoc.T("Dialogs", "Error"));
		Assert.Equal("fr_FR", ZLoc.instance.LocaleCode);
	}
}
