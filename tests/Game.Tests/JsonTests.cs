/*
 * Writes nested dictionaries, lists and scalars with Json.Serialize, reads them back with
 * Json.Deserialize, and checks both the values and the .NET types that come out.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZMiniJSON;
using Xunit;

/// <summary>
/// The save blob and the string packages are JSON: what Json writes, it reads back the same.
/// </summary>
public class JsonTests
{
	[Fact]
	public void WrittenJsonReadsBackTheSameValues()
	{
		// Whole numbers are given as long, and the asserts compare them as boxed objects, so the
		// reader must return long for integers and double for fractions. The name adds quotes,
		// accented letters and a newline to exercise escaping.
		var blob = new Dictionary<string, object>
		{
			{ "MetaData", new Dictionary<string, object> { { "Details", new Dictionary<string, object> { { "xp", 1234L }, { "level", 7L } } } } },
			{ "name", "Farm \"Sunny\" \u00e9t\u00e9\n" },
			{ "ratio", 0.25 },
			{ "flags", new List<object> { true, false, null, 3L } },
		};

		string text = Json.Serialize(blob);
		var back = (Dictionary<string, object>)Json.Deserialize(text);

		Assert.Equal(1234L, ((Dictionary<string, object>)((Dictionary<string, object>)back["MetaData"])["Details"])["xp"]);
		Assert.Equal("Farm \"Sunny\" \u00e9t\u00e9\n", back["name"]);
		Assert.Equal(0.25, back["ratio"]);
		Assert.Equal(new List<object> { true, false, null, 3L }, back["flags"]);
		// Writing the read-back data again must reproduce the first text character for character.
		Assert.Equal(text, Json.Serialize(back));
	}

	[Fact]
	public void ANumberWrittenWithAnExponentReadsBackAsADouble()
	{
		var back = (Dictionary<string, object>)Json.Deserialize(Json.Serialize(new Dictionary<string, object> { { "rate", 1e-05 } }));

		Assert.Equal(1e-05, back["rate"]);
	}

	[Fact]
	public void TextThatIsNotJsonReadsAsNull()
	{
		// The closing brace is missing, so the reader must return null instead of throwing.
		Assert.Null(Json.Deserialize("{\"a\": 1"));
	}
}
