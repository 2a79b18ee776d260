/*
 * Maps a count, with sign and fraction dropped, to an Arabic form: 2 gives two, a remainder mod
 * 100 of 3 to 10 gives plural (e.g. 105), and all else singular.
 */
using System;

namespace Legacy.Wellezo.Dravalin.ZLocalization.Pluralizer
{
	public class ArabicPluralDeterminer : IPluralizer
	{
		public ArabicPluralDeterminer ()
		{
		}

		public string DeterminePluralType (double count)
		{
            int x = (int)Math.Abs(count);
            if (x == 2)
            {
                return PluralType.TWO;
            }
            if (x % 100>=3 && x % 100 <= 10)
            {
                return PluralType.PLURAL;
            }
            return PluralType.SINGULAR;
        }
	}
}
