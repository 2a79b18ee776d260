/*
 * Default rule: values Utilities.IsFloat accepts are plural, and whole numbers are singular only
 * for 1 or -1, so 0 is plural.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer
{
	public class PluralDeterminer : IPluralizer
	{
		public PluralDeterminer ()
		{
		}
		
		public string DeterminePluralType (double count)
		{
			string pluralType = PluralType.SINGULAR;

			if(Utilities.IsFloat(count))
			{
				pluralType = PluralType.PLURAL;
			}
			else
			{
				int x = (int)Math.Abs(count);
				if (x != 1)
				{
					pluralType = PluralType.PLURAL;
				}
			}
			return pluralType;
		}
	}
}
