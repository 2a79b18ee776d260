/*
 * Maps a count to a Polish form by absolute value: Utilities.IsFloat values are plural; whole 1 is
 * singular, a last digit of 2 to 4 outside 12 to 14 is few (22, 104), and the rest plural (0, 12,
 * 21).
 */
using System;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer
{
	public class PolishPluralDeterminer : IPluralizer
	{
		public PolishPluralDeterminer ()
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
				if(x == 1)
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
