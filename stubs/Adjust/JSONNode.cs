// Stands in for JSONNode of the SimpleJSON parser that the Adjust SDK for Unity bundles.
namespace com.adjust.sdk
{
	/// <summary>
	/// A node of a parsed JSON document: an object, an array or a single value.
	/// </summary>
	public abstract class JSONNode
	{
		/// <summary>
		/// The child under the key; null when this node is no object or has no such key.
		/// </summary>
		public virtual JSONNode this[string key]
		{
			get { return null; }
		}

		/// <summary>
		/// The text of a single value (a number as written, true/false); null for JSON null, an
		/// object or an array.
		/// </summary>
		public virtual string Value
		{
			get { return null; }
		}

		/// <summary>
		/// This node as an object, or null when it is no object.
		/// </summary>
		public JSONObject AsObject
		{
			get { return this as JSONObject; }
		}
	}
}
