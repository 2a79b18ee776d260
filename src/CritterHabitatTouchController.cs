/*
 * Touch handler on a habitat that enters drag interaction mode on a tap, outside visit mode, when
 * the habitat allows interaction.
 */
using UnityEngine;

public class CritterHabitatTouchController : SVTouchBehavior
{
	private CritterHabitat _critterHabitat;

	public void Awake()
	{
		_critterHabitat = GetComponent<CritterHabitat>();
	}

	public override bool OnTouch(SVGestureEvent gesture)
	{
		if (gesture == null)
			return false;

		if (!(gesture is SVTapEvent))
			return false;

		if (SVGameManager.VisitMode)
		{
			return false;
		}

		// Returns true only when the tap was used.
		if (_critterHabitat.Interact)
		{
			CritterHabitatDragController.Instance.EnterInteractionMode(gameObject, _critterHabitat.Data);
			return true;
		}

		return false;
	}
}
