// Stands in for the NGUI interface kit's TweenScale: tweens the local scale.
using UnityEngine;

/// <summary>
/// Scales its object's local scale from from to to.
/// </summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	/// <summary>
	/// Tweens the object from its scale to scale over duration seconds.
	/// </summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = go.GetComponent<TweenScale>();
		Vector3 start = go.transform.localScale;
		if (comp == null)
		{
			comp = go.AddComponent<TweenScale>();
		}
		comp.from = start;
		comp.to = scale;
		return UITweener.Begin<TweenScale>(go, duration);
	}
}
