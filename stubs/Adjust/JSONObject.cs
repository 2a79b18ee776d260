// Stands in for JSONObject of the SimpleJSON parser that the Adjust SDK for Unity bundles.
using System.Collections;
using System.Collections.Generic;

namespace com.adjust.sdk
{
	/// <summary>
	/// A JSON object: its members in the order they were written (a repeated key keeps the last
	/// value).
	/// </summary>
	public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		private readonly List<string> _keys = new List<string>();
		private readonly Dictionary<string, JSONNode> _members = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode member;
				return key != null && _members.TryGetValue(key, out member) ? member : null;
			}
		}

		internal void Add(string key, JSONNode value)
		{
			if (!_members.ContainsKey(key))
			{
				_keys.Add(key);
			}
			_members[key] = value;
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			foreach (string key in _keys)
			{
				yield return new KeyValuePair<string, JSONNode>(key, _members[key]);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
