/*
 * Base for grid cells that receive press, click and hold calls from SVTouchGrid.
 */
using UnityEngine;

public abstract class SVTouchGridCell: MonoBehaviour {

	public abstract void OnPress( bool pressed );
	
	public abstract void OnClick();

	public abstract void OnHeld();

}
