// Stands in for the value nodes (string, number, bool, null) of the SimpleJSON parser that the Adjust SDK for Unity bundles.
namespace com.adjust.sdk
{
	/// <summary>
	/// A single JSON value: a string, a number, true/false or null.
	/// </summary>
	public class JSONValue : JSONNode
	{
		public enum Kind
		{
			String,
			Number,
			Boolean,
			Null
		}

		private readonly string _text;

		public JSONValue(Kind kind, string text)
		{
			ValueKind = kind;
			_text = text;
		}

		public Kind ValueKind { get; private set; }

		public override string Value
		{
			get { return ValueKind == Kind.Null ? null : _text; }
		}
	}
}
