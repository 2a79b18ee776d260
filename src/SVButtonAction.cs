/*
 * Turns NGUI hover, press and click messages into one action, fired only when the event matches
 * the chosen trigger and the component is enabled. Press, release and click also play the tap
 * sound; hover does not. The default action broadcasts this component; subclasses override
 * PerformAction to add behavior.
 */
using UnityEngine;

public class SVButtonAction : MonoBehaviour 
{
	public SVButtonTrigger trigger;

	void OnHover (bool isOver)
    {
        if (enabled)
        {
            if ((isOver && trigger == SVButtonTrigger.OnMouseOver) ||
                (!isOver && trigger == SVButtonTrigger.OnMouseOut))
            {
                PerformAction();
            }
        }
    }

    void OnPress (bool isPressed)
    {
        if (enabled)
        {
            if ((isPressed && trigger == SVButtonTrigger.OnPress) ||
                (!isPressed && trigger == SVButtonTrigger.OnRelease))
            {
                TormeVexNotifications.RaiseSound("sndTap", null);
                PerformAction();
            }
        }
    }

	void OnClick ()
    {
        if (enabled)
        {
            if (trigger == SVButtonTrigger.OnClick)
            {
                TormeVexNotifications.RaiseSound("sndTap", null);
                PerformAction();
            }
        }
	}

	protected virtual void PerformAction ()
    {
        TormeVexNotifications.RaiseButtonAction(this);
	}
}
