using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	/// <summary>
	/// The strings of one locale, in named bundles ("Dialogs", "Item", "App"...).
	/// </summary>
	public class StringPackage
	{
		public ILocale locale;
		public Dictionary<string, StringBundle> bundles = new Dictionary<string, StringBundle>();

		/// <summary>
		/// The bundle of that name, or null when the package has none.
		/// </summary>
		public StringBundle GetBundle(string name)
		{
			StringBundle bundle = null;
			if (name != null)
			{
				bundles.TryGetValue(name, out bundle);
			}
			return bundle;
		}
	}
}
