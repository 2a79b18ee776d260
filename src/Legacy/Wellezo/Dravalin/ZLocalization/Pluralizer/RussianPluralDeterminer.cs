/*
 * Maps a count to a Russian form by absolute value: Utilities.IsFloat values are plural; last
 * digit 1 except 11 is singular (21, 101), last digit 2 to 4 outside 12 to 14 is few (23), and the
 * rest plural (0, 11, 13).
 */
using System;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer
{
	public class RussianPluralDeterminer : IPluralizer
	{
		public RussianPluralDeterminer ()
		{
		}

		public string DeterminePluralType (double count)
		{
			string pluralType = PluralType.SINGULAR;
			count = Math.Abs(count);

			if(Utilities.IsFloat(count))
			{
				pluralType = PluralType.PLURAL;
			}
			else
			{
				int x = (int)count;
				if(x % 10 == 1 && x % 100 != 11)
				{
					pluralType = PluralType.SINGULAR;
				}
				else if(x % 10 >= 2 && x % 10 <= 4 && (x % 100 < 12 || x % 100 > 14))
				{
					pluralType = PluralType.FEW;
				}
				else
				{
					pluralType = PluralType.PLURAL;
				}
			}
			return pluralType;
		}
	}
}
