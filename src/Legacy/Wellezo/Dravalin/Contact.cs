using System.Collections.Generic;

namespace Legacy.Wellezo.Dravalin
{
	/// <summary>
	/// One of the player's contacts, as the social network describes it.
	/// </summary>
	public class Contact
	{
		public readonly Dictionary<string, object> Data;

		public Contact(Dictionary<string, object> data)
		{
			Data = data ?? new Dictionary<string, object>();
		}
	}
}
