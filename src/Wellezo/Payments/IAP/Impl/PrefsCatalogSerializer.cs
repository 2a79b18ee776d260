/*
 * Stores the catalog JSON as one string under a single key in a preferences store, supplying the
 * storage hooks that the JSON base class reads and writes through.
 */
using Wellezo.Core.Util;

namespace Wellezo.Payments.IAP.Impl
{
	public class PrefsCatalogSerializer : JsonCatalogSerializerCommon
	{
		private readonly string prefsKey;
		private readonly PreferencesBase prefs;

		public PrefsCatalogSerializer(PreferencesBase prefs, string prefsKey)
		{
			this.prefsKey = prefsKey;
			this.prefs = prefs;
		}

		protected override bool IsCatalogPresent()
		{
			return prefs.HasKey(this.prefsKey);
		}

		protected override string ReadCatalog()
		{
			return prefs.GetString(this.prefsKey, string.Empty);
		}

		protected override void WriteCatalog(string contents)
		{
			this.prefs.SetString(this.prefsKey, contents);
			// Each write is followed by Save on the preferences store.
			this.prefs.Save();
		}
	}
}
