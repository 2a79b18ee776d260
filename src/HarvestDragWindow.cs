/*
 * Drives a draggable harvest tool on screen. Setup caches the collider size and enters idle.
 * OnPress switches to active, which enlarges the collider and plays the animations; on release it
 * ends the interaction on HarvestDragController and destroys the window. While active, each frame
 * in which the transform has moved casts a ray from the main camera through the mouse position.
 * The ray is tested against each entity in the group, and any hit that implements
 * IToolInteractDelegate gets OnInteract with "harvest_drag_tool". The window hides itself while
 * visit mode is on.
 */
using UnityEngine;
using System.Collections.Generic;

using Legacy.Wellezo.Dravalin.ZLocalization;

public class HarvestDragWindow : MonoBehaviour
{
    // Usually to represent which tool this represents.
	public UISprite HarvestIcon;
	public GameObject IdleBackground;
	public GameObject ToolContainer;
    public Animation TouchInteractAnimation;
    public SVUIFollowTarget FollowTarget;

    ToolInteractionState _currentState;
    BoxCollider _dragCollider;
    Vector3 _pickSize;
    Transform _transform;
    Vector3 _prevPos;
    HashSet<GameObject> _worldEntitiesGroup;

	/// <summary>
	/// Static, so it is shared by all windows. It holds the last entity whose OnInteract returned
	/// true.
	/// </summary>
	static public MillStage lastInteracted;
    
	public void Setup(GameObject targetObject, HashSet<GameObject> worldEntitiesGroup)
	{
        _transform = transform;
        _worldEntitiesGroup = worldEntitiesGroup;

	    _dragCollider = GetComponent<BoxCollider>();
        if (_dragCollider != null)
        {
            _pickSize = _dragCollider.size;
        }

        // The collider size must be cached before this call, because idle restores the collider to
        // _pickSize.
        SwitchState(ToolInteractionState.idle);
        	
		
		HarvestIcon.MakePixelPerfect();
		HarvestIcon.transform.localScale *= 0.5f;

        SVGameManager.VisitModeChanging += OnVisitModeChanging;
	}

    void OnDestroy()
    {
        SVGameManager.VisitModeChanging -= OnVisitModeChanging;
    }

    /// <summary>
    /// The Unity null check skips work on a window that has been destroyed.
    /// </summary>
    void OnVisitModeChanging(bool visit)
    {
        if (this != null)
        {
            gameObject.SetActive(!visit);
        }
    }
    
    public void SwitchState(ToolInteractionState state)
    {   
        // A request for the current state does nothing, so animations are not reset or restarted.
        if (_currentState != state)
        {
            _currentState = state;
            Animation anim = gameObject.GetComponent<Animation>();

            switch (_currentState)
            {
                case ToolInteractionState.inactive:
                    GameHelper.ResetAnimation(anim);
                    GameHelper.ResetAnimation(TouchInteractAnimation);

                    gameObject.SetActive(true);
                    if(_dragCollider != null) {_dragCollider.size = _pickSize;}
                    
                    if(IdleBackground != null) {IdleBackground.SetActive(false);}
                    if (ToolContainer != null) { ToolContainer.SetActive(false); }

                    if (FollowTarget != null)
                    {
                        FollowTarget.enabled = false;
                    }
                    break;
                case ToolInteractionState.idle:
                    GameHelper.ResetAnimation(anim);
                    GameHelper.ResetAnimation(TouchInteractAnimation);

                    gameObject.SetActive(true);
                    if (_dragCollider != null) { _dragCollider.size = _pickSize; }

                    if (IdleBackground != null) { IdleBackground.SetActive(true); }
                    if (ToolContainer != null) { ToolContainer.SetActive(true); }

                    if (FollowTarget != null)
                    {
                        FollowTarget.enabled = true;
                    }
                    break;
                case ToolInteractionState.active:
                    gameObject.SetActive(true);
                    // The collider is 1000 by 1000 only while active; idle and inactive restore
                    // the size cached in Setup.
                    if (_dragCollider != null) { _dragCollider.size = new Vector3(1000, 1000, 1); }
                    
                    if (IdleBackground != null) { IdleBackground.SetActive(false); }
                    if (ToolContainer != null) { ToolContainer.SetActive(true); }

                    // Animation start here

                    anim.Play();

                    if (TouchInteractAnimation != null)
                    {
                        TouchInteractAnimation.Play();
                    }

                    if (FollowTarget != null)
                    {
                        FollowTarget.enabled = false;
                    }
                    break;
            }
        }
    }

    void Update()
    {
        if (_currentState == ToolInteractionState.active &&
            _transform != null)
        {
            // Checks only frames where the window moved, so holding still does not call OnInteract
            // again. _prevPos is updated every active frame.
            if (_prevPos != _transform.position)
            {
                Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                foreach (GameObject worldEntity in _worldEntitiesGroup)
                {
                    // Collider.Raycast tests only that entity's own collider, so several
                    // overlapping entities can each be hit in one frame.
                    if (worldEntity.GetComponent<Collider>().Raycast(ray, out hit, Mathf.Infinity))
                    {
                        IToolInteractDelegate interactableObject = worldEntity.GetComponent(typeof(IToolInteractDelegate)) as IToolInteractDelegate;
                        if (interactableObject != null)
                        {
                            // When several entities succeed in one frame, the last one in the
                            // set's iteration order becomes lastInteracted.
                            if (interactableObject.OnInteract("harvest_drag_tool"))
                                lastInteracted = (MillStage)interactableObject;
                        }
                    }
                }
            }
            _prevPos = _transform.position;
        }
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            SwitchState(ToolInteractionState.active);
        }
        else
        {
            // On release, the controller ends the interaction mode before this window is
            // destroyed.
            HarvestDragController.Instance.EndInteractionMode();

            Destroy(gameObject);
        }
    }
}
