using UnityEngine;
using System;

/// <summary>
/// Routes gestures to world objects on the Entities, ConstructionSite and Tree layers by raycasting
/// from the main camera.
/// </summary>
public class EntityTouchController : MonoBehaviour, IGestureListener
{

	public TouchInteractionFeedback touchFeedback;
	public HighlightOnHoverFeedback hoverFeedback;
	private LayerMask _interactibleMask;

	public static EntityTouchController Instance
	{
		// Looks the component up on every access, so it is null unless it sits on the same object
		// as SVEntitiesManager.
		get { return SVEntitiesManager.Instance.GetComponent<EntityTouchController>(); }
	}

	// Use this for initialization
	void Start ()
	{
		// Until Start runs the mask is zero, so every raycast before then hits nothing.
		_interactibleMask |= 1 << LayerMask.NameToLayer("Entities");
		_interactibleMask |= 1 << LayerMask.NameToLayer("ConstructionSite");
		_interactibleMask |= 1 << LayerMask.NameToLayer("Tree");
	}

	public bool GestureHitsObject(SVGestureEvent gesture, GameObject go)
	{
		// End-phase gestures and gesture types not listed here never count as a hit.
		if (gesture.Phase != GesturePhase.End && (gesture is SVTapEvent || gesture is SVHoldEvent || gesture is SVFingerUpEvent || gesture is SVFingerDownEvent || gesture is SVDragEvent)) {

			Ray ray = Camera.main.ScreenPointToRay (gesture.Position);

			// Perform the raycast for all layers in the _interactibleMask
			RaycastHit[] hits = Physics.RaycastAll (ray, Mathf.Infinity, _interactibleMask);

			// Order the hits from nearest to farthest
			Array.Sort (hits, new RaySorter ());

			// Iterate through the RaycastHit[] hits array, as we will be reacting to a single click on the screen that may be
			// on top of multiple entities
			foreach (RaycastHit hit in hits)
			{
				GameObject subject = hit.collider.gameObject;
				if (subject == go)
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool GestureHitsAnyObject(SVGestureEvent gesture)
	{
		// The hits are not sorted, because only their count matters.
		if (gesture.Phase != GesturePhase.End && (gesture is SVTapEvent || gesture is SVHoldEvent || gesture is SVFingerUpEvent ||
				gesture is SVFingerDownEvent || gesture is SVDragEvent))
		{
			Ray ray = Camera.main.ScreenPointToRay(gesture.Position);
			RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, _interactibleMask);

			return hits.Length > 0;
		}

		return false;
	}

	/// <summary>
	/// Returns true only when the object has an SVTouchDelegate and that delegate reports the
	/// gesture handled; tap feedback plays only for handled taps.
	/// </summary>
	public bool HandleGestureOnObject(SVGestureEvent gesture, GameObject go)
	{
		if (go != null)
		{
			SVTouchDelegate touchDelegate = go.GetComponent<SVTouchDelegate>();

			if (touchDelegate != null)
			{
				bool handled = touchDelegate.OnTouch(gesture);

				if(handled)
				{
					if (gesture is SVTapEvent)
						touchFeedback.PlayEffect (gesture.Position, go);
					
					return true;
				}
			}
		}

		return false;
	}

	public bool HandleGesture(SVGestureEvent gesture)
	{
		// Hover feedback runs for every gesture, before any filtering.
		if (hoverFeedback != null)
			hoverFeedback.PerformEffect(gesture);
		
		// Unlike GestureHitsObject, this accepts hover events and skips drags, and it does not
		// check the phase.
		if (gesture is SVTapEvent || gesture is SVHoldEvent || gesture is SVFingerUpEvent ||
	        gesture is SVFingerDownEvent || gesture is SVFingerHoverEvent)
		{
			Ray ray = Camera.main.ScreenPointToRay(gesture.Position);


			// Perform the raycast for all layers in the _interactibleMask
			RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, _interactibleMask);
			// Order the hits from nearest to farthest
			Array.Sort(hits, new RaySorter());

			// Iterate through the RaycastHit[] hits array, as we will be reacting to a single click on the screen that may be
			// on top of multiple entities
			foreach (RaycastHit hit in hits)
			{
				GameObject subject = hit.collider.gameObject;
				// Only the nearest object that handles the gesture gets it; objects behind it
				// never see it.
				if (HandleGestureOnObject(gesture, subject))
				{
					// The camera reaction is for phone taps only; the NoTapReaction tag turns it
					// off and CustomTapReaction replaces it.
					if (!SVUIHelper.IsTablet && gesture is SVTapEvent && subject.tag != "NoTapReaction")
					{
						if (subject.tag == "CustomTapReaction")
						{
							CustomTapReaction customReaction = subject.GetComponent<CustomTapReaction>();
							if (customReaction != null)
							{
								customReaction.OnTouch();
							}
						} else
						{
							// The 2-unit margin stops the zoom when the camera is already close to
							// the interaction limit.
							if (SVRtsCameraController.Instance.GetPerspectiveDistance() >
								SVRtsCameraController.Instance.maxInteractibleDistancePhone + 2.0f)
							{
								// Focuses on the object itself.
								SVRtsCameraController.Instance.FocusAtLocation(subject.transform.position,
									SVRtsCameraController.Instance.maxInteractibleDistancePhone, 2.5f);
							}
						}
					}
					// Any handled gesture clears the land expansion highlight.
					SVGameNotifications.RaiseLandExpansionHighlight(null);
					return true;
				}
			}
		}
		return false;
	}
}

/// <summary>
/// Orders raycast hits by distance, nearest first.
/// </summary>
internal class RaySorter : System.Collections.Generic.Comparer<RaycastHit>
{
	public override int Compare(RaycastHit x, RaycastHit y)
	{
		return x.distance.CompareTo(y.distance);
	}
}
