// Stands in for the NGUI interface kit's UIForwardEvents: passes the chosen events its object
// gets on to a target object.
using UnityEngine;

/// <summary>
/// Forwards OnClick, OnPress, OnDrag and OnScroll (each when its flag is set) to target.
/// </summary>
public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onClick = false;
	public bool onPress = false;
	public bool onDrag = false;
	public bool onScroll = false;

	private void OnClick()
	{
		if (onClick && target != null)
		{
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnPress(bool pressed)
	{
		if (onPress && target != null)
		{
			target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (onDrag && target != null)
		{
			target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnScroll(float delta)
	{
		if (onScroll && target != null)
		{
			target.SendMessage("OnScroll", delta, SendMessageOptions.DontRequireReceiver);
		}
	}
}
