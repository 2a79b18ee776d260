/*
 * Holds one named bundle of localized strings with its variations, default attributes and cases
 * dictionaries, as filled by the JSON deserializer.
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	public class StringBundle
	{		
		public string name;
		public Dictionary<string, string> strings;
		public Dictionary<string, object> variations;
		public Dictionary<string, object> defaultAttributes;	// attributes
		public Dictionary<string, object> cases;

		/// <summary>
		/// Any dictionary passed as null is replaced by a new empty one, so all four are non-null
		/// after construction; name is stored as given.
		/// </summary>
		public StringBundle(string name, Dictionary<string, string> strings = null, 
		                    Dictionary<string, object> variations = null, Dictionary<string, object> defaultAttributes = null, 
		                    Dictionary<string, object> cases = null)
		{
			this.name = name;
			this.strings = strings != null ? strings : new Dictionary<string, string>();
			this.variations = variations != null ? variations : new Dictionary<string, object>();
			this.defaultAttributes = defaultAttributes != null ? defaultAttributes : new Dictionary<string, object>();
			this.cases = cases != null ? cases : new Dictionary<string, object>();
		}
	}
}
