/*
 * Builds a StringPackage from JSON text: a top-level object with an optional locale string and an
 * optional bundles object whose object entries each become a StringBundle. Serialize returns null
 * for any input. HashTableTypeMap is a console helper that prints the value types found in nested
 * Hashtable and ArrayList structures.
 */
using System.Collections.Generic;
using System.Collections;
using Legacy.Wellezo.Dravalin.ZLocalization;
using Legacy.Wellezo.Dravalin.ZMiniJSON;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Serializer
{
	public class StringJSONSerializer : IStringPackageSerializer
	{
		
		public const string kLocale = "locale";
		public const string kBundles = "bundles";

		public StringJSONSerializer ()
		{
		}

		// IFLocalizationSerializer
		public object Serialize(string inputPackage)
		{
			return null;
		}

		public StringPackage Deserialize(object input)
		{
			StringPackage sp = null;
			// Non-string input returns null; a parsed result that is neither null nor a
			// Dictionary<string, object> makes this cast throw.
			if (input is string)
			{
				Dictionary<string, object> inputDict = (Dictionary<string, object>)Json.Deserialize((string)input);

				if(inputDict == null)
				{
					return null;
				}

				sp = new StringPackage();
				if (inputDict.ContainsKey(kLocale) && inputDict[kLocale] is string)
				{
					// Keeps the first five characters, e.g. "fr_FR.UTF-8" becomes fr_FR; a locale
					// string shorter than five characters makes Substring throw.
					sp.locale = new StringLocale(((string)inputDict[kLocale]).Substring(0, 5));
				}

				if (inputDict.ContainsKey(kBundles))
				{
					// A bundles value that is not an object makes this cast throw, unlike
					// individual bundles below, which are skipped.
					Dictionary<string, object> bundles = (Dictionary<string, object>)inputDict[kBundles];
					foreach(string bundleName in bundles.Keys)
					{
						if(bundles[bundleName] is Dictionary<string, object>)
						{
							Dictionary<string, object> bundleObj = (Dictionary<string, object>)bundles[bundleName];
							// Bundles that are not objects, or that lack a strings object, are
							// skipped without error.
							if(!bundleObj.ContainsKey("strings") || !(bundleObj["strings"] is Dictionary<string, object>))
							{
								continue;
							}
							
							Dictionary<string, object> strings = (Dictionary<string, object>)bundleObj["strings"];
							// When GetDictionary gives null, an empty dictionary takes its place,
							// so StringBundle always receives all three.
							Dictionary<string, object> variations = WellezoUtil.GetDictionary(bundleObj, "variations") ?? new Dictionary<string, object>();	// never null for std use perspective
							Dictionary<string, object> attributes = WellezoUtil.GetDictionary(bundleObj, "attributes") ?? new Dictionary<string, object>();	// never null for std use perspective
							Dictionary<string, object> cases = WellezoUtil.GetDictionary(bundleObj, "cases") ?? new Dictionary<string, object>();	// never null for std use perspective
							
							Dictionary<string, string> strings_string = new Dictionary<string, string>();
							foreach (KeyValuePair<string, object> pair in strings)
							{
								string key = pair.Key;
								object valueObj = pair.Value;
								// Every value is converted to text and a JSON null is stored as an
								// empty string, so the bundle's strings never hold null.
								string value = valueObj == null ? string.Empty : WellezoConvert.ToStringInvariant(valueObj);
								strings_string.Add(key, value);
							}

							sp.bundles.Add(bundleName, new StringBundle(bundleName, strings_string, variations, attributes, cases));
						}
					}
				}

			}
			return sp;
		}
		
		/* debug function */
		private void HashTableTypeMap(object inputTable, string prefix)
		{
			// Each distinct value type is printed once per table, and a nested Hashtable is
			// descended into with a deeper indent only the first time its type appears at that
			// level.
			if (inputTable is Hashtable)
			{
				System.Console.WriteLine(prefix + "HASHTABLE");
				HashSet<System.Type> types = new HashSet<System.Type>();

				Hashtable tmpTable = (Hashtable)inputTable;
				foreach (var key in tmpTable.Keys)
				{
					if (key is string)
					{
						var localValue = tmpTable[key];
						
						if (!types.Contains(localValue.GetType()))
						{
							types.Add(localValue.GetType());
							System.Console.WriteLine(prefix + "V: " + WellezoConvert.ToStringInvariant(localValue.GetType()));
							
							if (localValue is Hashtable)
							{
								// might be risky route
								HashTableTypeMap(localValue, prefix + "    ");
							}
						}
					}
					else
					{
						System.Console.WriteLine(prefix + "key is not string: " + WellezoConvert.ToStringInvariant(key.GetType()));
					}
				}
			}
			else if (inputTable is ArrayList && (inputTable as ArrayList).Count > 0)
			{
				System.Console.WriteLine(prefix + "ARRAYLIST");
				HashSet<System.Type> types = new HashSet<System.Type>();

				ArrayList tmpTable = (ArrayList)inputTable;
				foreach (object o in tmpTable)
				{
					if (!types.Contains(o.GetType()))
					{
						types.Add(o.GetType());
						System.Console.WriteLine(prefix + "AL: " + WellezoConvert.ToStringInvariant(o.GetType()));
					}
				}
			}
			else
			{
				System.Console.WriteLine(prefix + "??: " + WellezoConvert.ToStringInvariant(inputTable.GetType()));
			}
		}
		/* end debug function */
	}
}
