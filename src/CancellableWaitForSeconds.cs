using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wait for a number of seconds, run as a coroutine, that Cancel ends early for every wait
/// started under the same key.
/// </summary>
public static class CancellableWaitForSeconds
{
	/// <summary>
	/// Counts the cancels of each key; a wait ends when the count changes after it started.
	/// </summary>
	private static Dictionary<string, int> _cancelCounts = new Dictionary<string, int>();

	public static IEnumerator Wait(float seconds, string key)
	{
		int cancelCount = GetCancelCount(key);
		float endTime = Time.time + seconds;
		while (Time.time < endTime && GetCancelCount(key) == cancelCount)
		{
			yield return null;
		}
	}

	public static void Cancel(string key)
	{
		_cancelCounts[key] = GetCancelCount(key) + 1;
	}

	private static int GetCancelCount(string key)
	{
		int count;
		_cancelCounts.TryGetValue(key, out count);
		return count;
	}
}
