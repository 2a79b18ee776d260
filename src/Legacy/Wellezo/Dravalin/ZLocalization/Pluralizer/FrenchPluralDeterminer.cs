/*
 * Maps a count to a French form by absolute value: values Utilities.IsFloat accepts are singular
 * below 2 (e.g. 1.5), and whole numbers are singular only for 0 and 1.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer
{
	public class FrenchPluralDeterminer : IPluralizer
	{
		public FrenchPluralDeterminer ()
		{
		}

		public string DeterminePluralType (double count)
		{
			string pluralType = PluralType.SINGULAR;
			count = Math.Abs(count);

			if(Utilities.IsFloat(count))
			{
				if (count < 2)
				{
					pluralType = PluralType.SINGULAR;
				}
				else{
					pluralType = PluralType.PLURAL;
				}
			}
			else
			{
				int x = (int)count;
				if (x == 1 || x == 0)
				{
					pluralType = PluralType.SINGULAR;
				}
				else{
					pluralType = PluralType.PLURAL;
				}
			}
			
			return pluralType;
		}
	}
}
