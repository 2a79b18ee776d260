using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	/// <summary>
	/// The game's front to the localizer. Every call goes to the one configured ILocalizer in
	/// instance; until one is configured, T and T2 give the key back and Exists is false.
	/// </summary>
	public static class ZLoc
	{
		/// <summary>
		/// The localizer that ConfigureLocalization built for the current locale.
		/// </summary>
		public static ILocalizer instance;

		/// <summary>
		/// Lets the game choose the key to look up for a package and key (e.g. a level-1 item key
		/// for a level with no text of its own). T, T2 and TK ask it before translating.
		/// </summary>
		public static event Func<string, string, string> GetCustomKey;

		static string CustomKey(string pkg, string key)
		{
			Func<string, string, string> handler = GetCustomKey;
			return handler != null ? handler(pkg, key) : key;
		}

		/// <summary>
		/// Translates key in package pkg, replacing each {name} with replacements[name]; a value
		/// may be a token from TK or TN.
		/// </summary>
		public static string T(string pkg, string key, IDictionary<string, object> replacements = null)
		{
			if (instance == null)
			{
				return key;
			}

			Dictionary<string, object> dictionary = replacements as Dictionary<string, object>;
			if (dictionary == null && replacements != null)
			{
				dictionary = new Dictionary<string, object>(replacements);
			}

			return instance.T(pkg, CustomKey(pkg, key), dictionary);
		}

		/// <summary>
		/// Translates key in package pkg with the replacements given as name, value pairs:
		/// T2("Dialogs", "key", "amount", 5, "itemName", token).
		/// </summary>
		public static string T2(string pkg, string key, params object[] replacements)
		{
			Dictionary<string, object> dictionary = null;
			if (replacements != null && replacements.Length > 1)
			{
				dictionary = new Dictionary<string, object>();
				for (int i = 0; i + 1 < replacements.Length; i += 2)
				{
					dictionary[WellezoConvert.ToStringInvariant(replacements[i])] = replacements[i + 1];
				}
			}

			return T(pkg, key, dictionary);
		}

		/// <summary>
		/// A token for a counted noun: its form (singular, plural...) follows count and the
		/// comma-separated attributes (gender, article, singular/plural).
		/// </summary>
		public static ILocalizerToken TK(string pkg, string key, string attributes = null, int count = -1)
		{
			return instance.TK(pkg, CustomKey(pkg, key), attributes, count);
		}

		/// <summary>
		/// A token for a name (a player's or a farm's) that the text may inflect by gender.
		/// </summary>
		public static ILocalizerToken TN(string name, string gender = null)
		{
			return instance.TN(name, gender);
		}

		public static bool Exists(string pkg, string key)
		{
			return instance != null && instance.Exists(pkg, key);
		}
	}
}
