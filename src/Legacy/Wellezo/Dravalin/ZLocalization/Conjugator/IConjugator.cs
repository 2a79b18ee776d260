/*
 * Contract for formatting a replacement against an antecedent, optionally space-separated.
 */
namespace Legacy.Wellezo.Dravalin.ZLocalization.Conjugator
{
	public interface IConjugator
	{
		string Format(string antecedent, string replacement, bool useSpace);
	}
}
