using System;
using Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer;
using Legacy.Wellezo.Dravalin.ZLocalization.Serializer;
using Legacy.Wellezo.Dravalin.ZLocalization.Substituter;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Command
{
	/// <summary>
	/// Builds the localizer for a locale from its strings, with the locale's pluralizer and, for
	/// English, its possessive substituter, and makes it ZLoc's instance.
	/// </summary>
	public class ConfigureLocalization
	{
		/// <summary>
		/// Configures from a string package in text form (the serializer's format, JSON).
		/// </summary>
		public void Execute(string locale, string stringPackageText, Action callback)
		{
			IStringPackageSerializer deserializer = SerializerFactory.NewSerializer(null);
			Execute(locale, deserializer.Deserialize(stringPackageText), callback);
		}

		/// <summary>
		/// Configures from a loaded string package; a package that names no locale takes the given
		/// one. A null package leaves the current localizer in place.
		/// </summary>
		public void Execute(string locale, StringPackage stringPackage, Action callback)
		{
			if (stringPackage != null)
			{
				if (stringPackage.locale == null)
				{
					stringPackage.locale = new StringLocale(locale);
				}

				FastLocalizer localizer = new FastLocalizer(stringPackage);
				localizer.Pluralizer = PluralizerFactory.NewPluralizer(stringPackage.locale);
				if (stringPackage.locale.Language == "en")
				{
					localizer.Substituter = new EnglishSubstituter();
				}

				ZLoc.instance = localizer;
			}

			if (callback != null)
			{
				callback();
			}
		}
	}
}
