// Stands in for the NGUI interface kit's TweenPosition: tweens the local position.
using UnityEngine;

/// <summary>
/// Moves its object's local position from from to to.
/// </summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	/// <summary>
	/// Tweens the object from where it is to pos over duration seconds.
	/// </summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = go.GetComponent<TweenPosition>();
		Vector3 start = go.transform.localPosition;
		if (comp == null)
		{
			comp = go.AddComponent<TweenPosition>();
		}
		comp.from = start;
		comp.to = pos;
		return UITweener.Begin<TweenPosition>(go, duration);
	}
}
