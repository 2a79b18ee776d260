/*
 * Maps a numeric count to the name of its plural type.
 */
namespace Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer
{
	public interface IPluralizer
	{
		string DeterminePluralType(double count);
	}
}
