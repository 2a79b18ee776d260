/*
 * Forwards each press and release to an optional held-state delegate.
 */
using UnityEngine;


public class ButtonHeld : MonoBehaviour
{
	public delegate void SetHeld(bool held);
	public SetHeld OnHeldMethod;

	void OnPress(bool pressed)
	{
		if(OnHeldMethod != null)
		{
			OnHeldMethod(pressed);
		}
	}
}
