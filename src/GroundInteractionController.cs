/*
 * Handles taps by raycasting from the main camera against the Interactive layer. The hits are
 * ordered with RaySorter, and the tap goes to each hit's SVTouchDelegate until one consumes it. A
 * second method reports whether a tap that is not ending hits a given object.
 */
using UnityEngine;

public sealed class GroundInteractionController : MonoBehaviour, IGestureListener 
{
	public static GroundInteractionController Instance;
	LayerMask interactLayer;

	void OnDestroy()
	{
		Instance = null;
	}

	void Awake()
	{
		// Adds the Interactive layer's bit to the mask. For example, a layer index of 8 gives 1 <<
		// 8 = 256.
		interactLayer = interactLayer | 1 << LayerMask.NameToLayer("Interactive");
		if (GetType() == typeof(GroundInteractionController))
		{
			Instance = this;
		}
	}

	public bool GestureHitsGround(SVGestureEvent gesture, GameObject go)
	{
		if (gesture.Phase != GesturePhase.End && gesture is SVTapEvent)
		{
			var ray = Camera.main.ScreenPointToRay(gesture.Position);
			RaycastHit[] raycast = Physics.RaycastAll(ray, Mathf.Infinity, interactLayer);
			System.Array.Sort(raycast, new RaySorter());

			foreach (var ss in raycast)
			{
				var clickedObject = ss.collider.gameObject;

				if (clickedObject == go)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool HandleGesture(SVGestureEvent gesture)
	{	
		if (gesture is SVTapEvent)
		{	
			var ray = Camera.main.ScreenPointToRay(gesture.Position);
			RaycastHit[] raycast = Physics.RaycastAll(ray, Mathf.Infinity, interactLayer);
			System.Array.Sort(raycast, new RaySorter());

			foreach (var ss in raycast)
			{
				var clickedObject = ss.collider.gameObject;
				SVTouchDelegate sd = clickedObject.GetComponent<SVTouchDelegate>();

				if (sd != null)
				{
					// The first delegate that reports consumption ends the search. Hits later in
					// the sorted order never see the tap.
					bool consumed = sd.OnTouch(gesture);
					if (consumed)
					{
						return true;
					}
				}					
			}			
		}
		return false;
	}
}
