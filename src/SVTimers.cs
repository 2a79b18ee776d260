using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Start-up milestones: each is stamped with the seconds since the first one and written to the log.
/// </summary>
public static class SVTimers
{
	static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
	static readonly List<KeyValuePair<string, float>> _milestones = new List<KeyValuePair<string, float>>();

	/// <summary>
	/// The milestones reached so far, in order, with the seconds at which each was reached.
	/// </summary>
	public static List<KeyValuePair<string, float>> Milestones
	{
		get { return _milestones; }
	}

	/// <summary>
	/// Records a milestone of the given group; the detail is added to the log line when not empty.
	/// </summary>
	public static void SetMilestone(string name, string group = "", string detail = "")
	{
		float seconds = (float)_clock.Elapsed.TotalSeconds;
		_milestones.Add(new KeyValuePair<string, float>(name, seconds));
		string line = string.IsNullOrEmpty(group) ? name : group + ": " + name;
		if (!string.IsNullOrEmpty(detail))
		{
			line += " (" + detail + ")";
		}
		Debug.Log(string.Format("[{0:0.000}s] {1}", seconds, line));
	}
}
