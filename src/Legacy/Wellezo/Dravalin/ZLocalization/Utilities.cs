using System;
using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	public static class Utilities
	{
		/// <summary>
		/// True when count has a fractional part (1.5), false for whole numbers (2.0).
		/// </summary>
		public static bool IsFloat(double count)
		{
			return Math.Floor(count) != count;
		}

		public static string JoinList(List<string> list, string separator)
		{
			return string.Join(separator, list);
		}
	}
}
