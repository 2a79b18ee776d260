using System.Collections.Generic;

/// <summary>
/// A dictionary from string keys to values of one type, kept as objects so that it can be handed
/// to code that takes a dictionary of objects; the indexer and TryGetValue give the values typed.
/// </summary>
public class SODictionary<T> : Dictionary<string, object>
{
	public SODictionary()
	{
	}

	public SODictionary(IDictionary<string, T> source)
	{
		foreach (KeyValuePair<string, T> pair in source)
		{
			Add(pair.Key, pair.Value);
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException for a missing key, as a dictionary does.
	/// </summary>
	public new T this[string key]
	{
		get { return (T)base[key]; }
		set { base[key] = value; }
	}

	public bool TryGetValue(string key, out T value)
	{
		object found;
		if (base.TryGetValue(key, out found) && found is T)
		{
			value = (T)found;
			return true;
		}
		value = default(T);
		return false;
	}

	/// <summary>
	/// The value under the key, or defaultValue (the type's default unless given) when there is
	/// none.
	/// </summary>
	public T GetOrDefault(string key, T defaultValue = default(T))
	{
		T value;
		return TryGetValue(key, out value) ? value : defaultValue;
	}

	/// <summary>
	/// A copy of a typed dictionary (as the database's lookups by type give it); null stays null.
	/// </summary>
	public static implicit operator SODictionary<T>(Dictionary<string, T> source)
	{
		return source == null ? null : new SODictionary<T>(source);
	}
}
