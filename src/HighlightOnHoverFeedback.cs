/*
 * Tints the object under a hovering finger, and clears that tint on hover exit, on a drag, or when
 * an edit starts. On hover enter it first clears every tint. Then, if the hit object is not
 * polluted, is on one of three layers and has an EventComponent, it records the object in a shared
 * static list and fires a tint-begin event at it. Clearing fires tint-end at each recorded object
 * that still exists, then empties the list. Start subscribes to HoldToEdit.OnStartEdit and
 * OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

public class HighlightOnHoverFeedback : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares one list, and a clear from any instance also removes tints
    /// that other instances added.
    /// </summary>
    static List<GameObject> _tintedObjects = new List<GameObject>();

    private GameObject _highlightedObject;

    private LayerMask _interactibleMask;

    // Start is called before the first frame update
    private void Start()
    {
        HoldToEdit.OnStartEdit += HoldToEditStartEditHandler;

        // Each named layer sets its own bit in the mask, so a layer with index 8 adds 1 << 8 =
        // 256.
        _interactibleMask |= (1 << LayerMask.NameToLayer("Entities"));
        _interactibleMask |= (1 << LayerMask.NameToLayer("ConstructionSite"));
        _interactibleMask |= (1 << LayerMask.NameToLayer("Tree"));

    }

    private void OnDestroy()
    {
        HoldToEdit.OnStartEdit -= HoldToEditStartEditHandler;

    }

    private void UntintObjects()
    {
        for (int i = 0; i < _tintedObjects.Count; i++)
        {
            // Destroyed objects compare equal to null under Unity's == overload, so they get no
            // tint-end event, but Clear still drops them.
            if(_tintedObjects[i] != null) {
            
            EventComponent component = _tintedObjects[i].GetComponent<EventComponent>();
            if (component != null)
            {
                TouchEvent evt = TouchEvent.CreateEvent("TouchEvent_TintEnd", 0);
                component.FireEvent(evt);
                }
            }
        }

        _tintedObjects.Clear();

    }

    private void HoldToEditStartEditHandler(HoldToEdit holdToEditComponent){
        UntintObjects();
    }

    public void PerformEffect(SVGestureEvent gesture)
    {

        if (gesture is SVFingerHoverEvent)
        {
            SVFingerHoverEvent evt = gesture as SVFingerHoverEvent;
            if (evt.hoverPhase == HoverPhase.Enter)
            {
				UntintObjects();

                bool isPolluted = PollutableEntityManager.Instance.IsPolluted(evt.hit.collider.gameObject);
                if (!isPolluted)
                {
                    // Shifts 1 by the hit object's layer index and keeps the object only if that
                    // bit is set in the mask.
                    if((1 << evt.hit.collider.gameObject.layer & _interactibleMask) > 0)
                    {
                        _highlightedObject = evt.hit.collider.gameObject;

                        if (_highlightedObject != null)
                        {
                            EventComponent component = _highlightedObject.GetComponent<EventComponent>();
                            if (component != null)
                            {
                                // Only objects that can receive events are recorded, so the later
                                // tint-end always has a component to reach.
                                _tintedObjects.Add(_highlightedObject);
                                TouchEvent tintEvent = TouchEvent.CreateEvent("TouchEvent_TintBegin", 1);
                                component.FireEvent(tintEvent);
                            }
                        }
                    }
                }
            }
            else if (evt.hoverPhase == HoverPhase.Exit)
            {
				UntintObjects();

                _highlightedObject = null;
            }
        }
        else if (gesture is SVDragEvent)
        {
			UntintObjects();

            _highlightedObject = null;
        }
    }
}
