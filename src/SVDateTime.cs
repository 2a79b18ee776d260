using System;
using UnityEngine;

/// <summary>
/// The local time, read once a frame so every caller in one frame sees the same moment.
/// UpdateNow reads the clock again at once.
/// </summary>
public static class SVDateTime
{
	static DateTime _now = DateTime.Now;
	static int _frame = -1;

	/// <summary>
	/// The local time of the current frame.
	/// </summary>
	public static DateTime Now
	{
		get
		{
			if (_frame != Time.frameCount)
			{
				UpdateNow();
			}
			return _now;
		}
	}

	/// <summary>
	/// Reads the clock now, for callers that need the time within the frame.
	/// </summary>
	public static void UpdateNow()
	{
		_now = DateTime.Now;
		_frame = Time.frameCount;
	}
}
