using System;

/// <summary>
/// A range of values from Min to Max. The bounds are kept as given: Min is not checked against
/// Max.
/// </summary>
public class Range<T> where T : IComparable<T>
{
	public T Min { get; set; }

	public T Max { get; set; }

	public Range()
	{
	}

	public Range(T min, T max)
	{
		Min = min;
		Max = max;
	}

	/// <summary>
	/// A copy of another range; a null range gives the default range.
	/// </summary>
	public Range(Range<T> other)
	{
		if (other != null)
		{
			Min = other.Min;
			Max = other.Max;
		}
	}

	/// <summary>
	/// True when either bound is greater than the value.
	/// </summary>
	public bool HasValuesGreaterThan(T value)
	{
		return Min.CompareTo(value) > 0 || Max.CompareTo(value) > 0;
	}

	/// <summary>
	/// Lowers Max to the value when it is above it, and Min with it.
	/// </summary>
	public void ClampDownMax(T value)
	{
		if (Max.CompareTo(value) > 0)
		{
			Max = value;
		}
		if (Min.CompareTo(value) > 0)
		{
			Min = value;
		}
	}

	/// <summary>
	/// True when the value lies between Min and Max, both included.
	/// </summary>
	public bool IncludesValue(T value)
	{
		return Min.CompareTo(value) <= 0 && Max.CompareTo(value) >= 0;
	}
}
