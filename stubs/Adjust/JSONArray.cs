// Stands in for JSONArray of the SimpleJSON parser that the Adjust SDK for Unity bundles.
using System.Collections;
using System.Collections.Generic;

namespace com.adjust.sdk
{
	/// <summary>
	/// A JSON array.
	/// </summary>
	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly List<JSONNode> _items = new List<JSONNode>();

		internal void Add(JSONNode item)
		{
			_items.Add(item);
		}

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
