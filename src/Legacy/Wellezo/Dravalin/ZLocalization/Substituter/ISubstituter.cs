/*
 * Contract for turning an input string into its possessive form.
 */
namespace Legacy.Wellezo.Dravalin.ZLocalization.Substituter
{
	public interface ISubstituter
	{
		string MakePossessive(string input);
	}
}
