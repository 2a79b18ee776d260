// Stands in for the NGUI interface kit's SpringPanel: eases a scroll view's panel to a position
// through the frame loop.
using UnityEngine;

/// <summary>
/// Moves its panel's object toward target each frame (faster with more strength), moving the clip
/// region against it, and stops there.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	private void Update()
	{
		float factor = 1f - Mathf.Exp(-strength * Time.deltaTime);
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, factor);
		if ((after - target).sqrMagnitude < 0.0001f)
		{
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= after.x - before.x;
			co.y -= after.y - before.y;
			panel.clipOffset = co;
		}
	}

	/// <summary>
	/// Starts (or retargets) the spring of the object's panel.
	/// </summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
