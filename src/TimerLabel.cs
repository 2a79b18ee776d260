using UnityEngine;

/// <summary>
/// A label that counts down to a Unix time, once a second, as a short duration ("1d 4h").
/// </summary>
public class TimerLabel : MonoBehaviour
{
	public UILabel Label;

	/// <summary>
	/// Segments of the duration shown.
	/// </summary>
	public int MaxSegments = 2;

	private long _endTime;
	private bool _hideWhenDone;
	private float _nextRefresh;

	/// <summary>
	/// Counts down to the end time; when hideWhenDone, the label's object hides once it passes.
	/// </summary>
	public void Setup(long endTime, bool hideWhenDone)
	{
		_endTime = endTime;
		_hideWhenDone = hideWhenDone;
		Refresh();
	}

	private void Update()
	{
		if (Time.time >= _nextRefresh)
		{
			Refresh();
		}
	}

	private void Refresh()
	{
		_nextRefresh = Time.time + 1f;
		if (Label == null)
		{
			Label = GetComponent<UILabel>();
		}
		long secondsLeft = _endTime - SVTime.CurrentUnix();
		if (secondsLeft < 0)
		{
			secondsLeft = 0;
		}
		if (Label != null)
		{
			Label.text = SVTime.SecondsAsFormattedString(secondsLeft, MaxSegments);
		}
		if (secondsLeft == 0 && _hideWhenDone)
		{
			gameObject.SetActive(false);
		}
	}
}
