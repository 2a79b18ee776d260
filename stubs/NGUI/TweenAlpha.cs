// Stands in for the NGUI interface kit's TweenAlpha: tweens a widget's or panel's alpha.
using UnityEngine;

/// <summary>
/// Changes the alpha of its object's widget, or else of its panel, from from to to.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				return w.alpha;
			}
			UIPanel p = GetComponent<UIPanel>();
			return p != null ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				w.alpha = value;
				return;
			}
			UIPanel p = GetComponent<UIPanel>();
			if (p != null)
			{
				p.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens the object from its alpha to alpha over duration seconds.
	/// </summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = go.GetComponent<TweenAlpha>();
		if (comp == null)
		{
			comp = go.AddComponent<TweenAlpha>();
		}
		comp.from = comp.value;
		comp.to = alpha;
		return UITweener.Begin<TweenAlpha>(go, duration);
	}
}
