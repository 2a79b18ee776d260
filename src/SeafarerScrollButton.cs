/*
 * Turns presses on an arrow button into step requests for OnActivateMethod. A tap sends one step,
 * and holding past holdDuration repeats the request every 0.1 seconds with a step that grows each
 * time.
 */
using UnityEngine;

public class SeafarerScrollButton : MonoBehaviour
{
	public delegate void OnActivate(int deltaIn, out int deltaOut);

	public OnActivate OnActivateMethod;

	public UISprite DisabledIcon;

	private float coolDown;

	private float heldTime;

	private bool held;

	private int step = 1;

	private float holdDuration = 0.33f;

	protected void PerformAction(int delta)
	{
		if (OnActivateMethod != null)
		{
			OnActivateMethod(delta, out var deltaOut);
			if (deltaOut != 0)
			{
				// The tap sound plays only when the handler reports a nonzero change, so presses
				// at a limit stay silent.
				TormeVexNotifications.RaiseSound("sndTap");
			}
		}
	}

	private void OnPress(bool isPressed)
	{
		held = isPressed;
		// Update sets heldTime back to zero while the button is not held, so a fresh press
		// normally takes this branch.
		if (isPressed && heldTime <= holdDuration)
		{
			PerformAction(1);
		}
	}

	private void OnDisable()
	{
		held = false;
		heldTime = 0f;
	}

	private void Update()
	{
		if (held)
		{
			heldTime += Time.deltaTime;
		}
		else
		{
			heldTime = 0f;
			// Releasing sets the step back to 1, so the next hold starts again with single steps.
			step = 1;
		}
		if (heldTime > holdDuration)
		{
			if (coolDown > 0f)
			{
				coolDown -= Time.deltaTime;
			}
			if (coolDown <= 0f)
			{
				coolDown = 0.1f;
				// The first repeat fires on the first frame past holdDuration and sets the
				// cooldown, so a hold of about 0.55 seconds fires at roughly 0.33, 0.43 and 0.53
				// seconds with steps 1, 2 and 3.
				PerformAction(step++);
			}
		}
	}

	public void setEnabled(bool value)
	{
		UIButton component = GetComponent<UIButton>();
		if (component != null)
		{
			component.isEnabled = value;
			DisabledIcon.gameObject.SetActive(!value);
		}
	}
}
