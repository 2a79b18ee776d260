// Stands in for FingerEventDetector (the non-generic base) of the FingerGestures input library.
using UnityEngine;

/// <summary>
/// Base of the components that turn finger changes into finger events. Finds the object under a
/// screen position with a physics raycast from the main camera.
/// </summary>
public abstract class FingerEventDetector : MonoBehaviour
{
	/// <summary>
	/// Sets the event's Hit and Selection to what lies under its position (Selection null when
	/// nothing does).
	/// </summary>
	protected void UpdateSelection(FingerEvent e)
	{
		RaycastHit hit;
		Camera camera = Camera.main;
		if (camera != null && Physics.Raycast(camera.ScreenPointToRay(e.Position), out hit, float.PositiveInfinity, ~0))
		{
			e.Hit = hit;
			e.Selection = hit.transform != null ? hit.transform.gameObject : null;
		}
		else
		{
			e.Hit = new RaycastHit();
			e.Selection = null;
		}
	}
}
