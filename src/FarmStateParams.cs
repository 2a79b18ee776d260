using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The named values an animation state chain reads to choose its next state (for example "onTap"
/// held at 1 for a moment after a tap). A chain finds its values by the object's name or on its
/// own transform or a parent.
/// </summary>
public class FarmStateParams : MonoBehaviour
{
	private Dictionary<string, int> _values = new Dictionary<string, int>();

	public void SetValue(string name, int value)
	{
		_values[name] = value;
	}

	/// <summary>
	/// A value never set reads 0.
	/// </summary>
	public int GetValue(string name)
	{
		int value;
		_values.TryGetValue(name, out value);
		return value;
	}

	public void ClearAll()
	{
		_values.Clear();
	}

	/// <summary>
	/// The values on the object of that name; null for an empty name or no such object.
	/// </summary>
	public static FarmStateParams FindStateParams(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		GameObject go = GameObject.Find(name);
		return go != null ? go.GetComponent<FarmStateParams>() : null;
	}

	/// <summary>
	/// The values on the transform or its nearest parent that has them.
	/// </summary>
	public static FarmStateParams FindStateParams(Transform transform)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			FarmStateParams stateParams = t.GetComponent<FarmStateParams>();
			if (stateParams != null)
			{
				return stateParams;
			}
		}
		return null;
	}
}
