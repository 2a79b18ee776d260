/*
 * Token carrying attributes that can be encoded to and decoded from a string.
 */
namespace Legacy.Wellezo.Dravalin.ZLocalization
{
	public interface ILocalizerToken
	{
		string Attributes { get;	}

		void Decode(string encodedString);

		string Encode();
	}
}
