/*
 * Chooses a pluralizer by exact locale code, so a null locale or a code not in the table, such as
 * en_GB, falls back to the default rule.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System.Collections.Generic;
using System;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer
{
	public class PluralizerFactory
	{
		private static Dictionary<string, Type> pluralizers = new Dictionary<string, Type>()
		{
			{"en_US", typeof(PluralDeterminer)},
			{"ar_EG", typeof(ArabicPluralDeterminer)},
			{"fr_FR", typeof(FrenchPluralDeterminer)},
			{"pl_PL", typeof(PolishPluralDeterminer)},
			{"ru_RU", typeof(RussianPluralDeterminer)},
		};
		private static IPluralizer defaultPluralizer = new PluralDeterminer();

		public static bool HasPluralizer(ILocale locale)
		{
			return pluralizers.ContainsKey(locale.Code);
		}

		public static IPluralizer NewPluralizer(ILocale locale = null)
		{
			IPluralizer pluralizer = defaultPluralizer;
			if(locale != null && HasPluralizer(locale))
			{
				Type pluralizerType = pluralizers[locale.Code];
				// Mapped codes get a new instance each call through the parameterless constructor;
				// the fallback is one instance shared by all callers.
				pluralizer = (IPluralizer)Activator.CreateInstance(pluralizerType);
			}
			return pluralizer;
		}
	}
}
