namespace Legacy.Wellezo.Dravalin.ZLocalization.Substituter
{
	/// <summary>
	/// English possessives: "Anna" gives "Anna's", and a word ending in s takes only the
	/// apostrophe ("Farmers'").
	/// </summary>
	public class EnglishSubstituter : ISubstituter
	{
		public string MakePossessive(string input)
		{
			if (string.IsNullOrEmpty(input))
			{
				return input;
			}

			char last = input[input.Length - 1];
			return (last == 's' || last == 'S') ? input + "'" : input + "'s";
		}
	}
}
