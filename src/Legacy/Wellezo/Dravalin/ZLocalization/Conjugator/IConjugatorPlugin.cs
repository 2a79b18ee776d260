/*
 * Plugin exposing conjugation tables keyed on two string levels, and applying one conjugation to a
 * value.
 */
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Conjugator
{
	public interface IConjugatorPlugin
	{
		Dictionary<string, Dictionary<string, object>> Conjugations { get;}

		string Conjugate(object conjugation, string value);
	}
}
