using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	/// <summary>
	/// Replacement values for a translation, by placeholder name, as ZLoc.T takes them.
	/// </summary>
	public interface IZLocalizationParameterData : IDictionary<string, object>
	{
	}
}
