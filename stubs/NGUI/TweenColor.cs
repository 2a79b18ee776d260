// Stands in for the NGUI interface kit's TweenColor: tweens a widget's colour.
using UnityEngine;

/// <summary>
/// Changes the colour of its object's widget (or, without one, of its renderer's material) from
/// from to to.
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				return w.color;
			}
			Renderer r = GetComponent<Renderer>();
			return r != null && r.material != null ? r.material.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null)
			{
				w.color = value;
				return;
			}
			Renderer r = GetComponent<Renderer>();
			if (r != null && r.material != null)
			{
				r.material.color = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tweens the object from its colour to color over duration seconds.
	/// </summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = go.GetComponent<TweenColor>();
		if (comp == null)
		{
			comp = go.AddComponent<TweenColor>();
		}
		comp.from = comp.value;
		comp.to = color;
		return UITweener.Begin<TweenColor>(go, duration);
	}
}
