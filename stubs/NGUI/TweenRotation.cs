// Stands in for the NGUI interface kit's TweenRotation: tweens the local rotation.
using UnityEngine;

/// <summary>
/// Turns its object's local rotation from the Euler angles from to to.
/// </summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(new Vector3(
			Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor),
			Mathf.Lerp(from.z, to.z, factor)));
	}

	/// <summary>
	/// Tweens the object from its rotation to rot over duration seconds.
	/// </summary>
	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = go.GetComponent<TweenRotation>();
		Vector3 start = go.transform.localRotation.eulerAngles;
		if (comp == null)
		{
			comp = go.AddComponent<TweenRotation>();
		}
		comp.from = start;
		comp.to = rot.eulerAngles;
		return UITweener.Begin<TweenRotation>(go, duration);
	}
}
