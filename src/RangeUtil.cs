using UnityEngine;

/// <summary>
/// Random draws from ranges.
/// </summary>
public static class RangeUtil
{
	/// <summary>
	/// A value from Min up to Max.
	/// </summary>
	public static float GetRandom(Range<float> range)
	{
		return Random.Range(range.Min, range.Max);
	}

	/// <summary>
	/// A whole number from Min to Max, both included.
	/// </summary>
	public static int GetRandomInclusive(Range<int> range)
	{
		return Random.Range(range.Min, range.Max + 1);
	}
}
