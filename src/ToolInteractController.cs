/*
 * Singleton that runs tool interaction mode. Entering highlights one target through its
 * EventComponent and shows a ToolInteractionWindow for the tool and amount, following the target
 * or an optional other transform. The mode ends on a UI freeze, a tap or a gesture end: it
 * unhighlights the target, destroys the window and calls EndInteractionCallback with false.
 * Completion events from tool-based stages call the callback with true.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;

public class ToolInteractController : MonoBehaviour, IGestureListener
{
	public static ToolInteractController _instance;
	
	public delegate void EndInteractionCallbackHandler(bool success);
	
	public GameObject ToolUIPrefab;
	public ParticleSystem TouchTrail;
	
	private GameObject _firstHit = null;
	private ToolInteractionWindow _toolUI;
	
	public EndInteractionCallbackHandler EndInteractionCallback;
	
	public static ToolInteractController Instance
	{
		get{return _instance;}
	}
	
	public bool IsSelected(GameObject go)
	{
		return go == _firstHit;
	}

	public ToolInteractionWindow ToolUI
	{
		get { return _toolUI; }
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}	
	}
	
	void Start()
	{
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
		
		// Static events outlive this object, so each subscription made here is removed in
		// OnDestroy.
		MillStage.ObjectToolCompleteTap += OnToolComplete;
		ObjectToolInteractStage.ObjectToolCompleteTap += OnToolComplete;
		ObstacleStage.ObstacleStageCompleteTap += OnToolComplete;
	}

	void OnDestroy()
	{
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		
		MillStage.ObjectToolCompleteTap -= OnToolComplete;
		ObjectToolInteractStage.ObjectToolCompleteTap -= OnToolComplete;
		ObstacleStage.ObstacleStageCompleteTap -= OnToolComplete;
	}
	
	void UIFrozenCallback(bool freeze)
	{
		if(freeze)
		{
			EndInteractionMode();
		}
	}
	
	public void highlightObject(GameObject go)
	{
		var component = go.GetComponent<EventComponent>();
		if(component != null)
		{
			TouchEvent evt = TouchEvent.CreateEvent("TouchEvent_HighlightBegin",(int)TouchStateType.TOUCH_STATE_FRIENDLY);
			component.FireEvent(evt);
		}
	}

	public void unhighlightObject(GameObject go)
	{
		var component = go.GetComponent<EventComponent>();
		if(component != null)
		{
			TouchEvent evt = TouchEvent.CreateEvent("TouchEvent_HighlightEnd",(int)TouchStateType.TOUCH_STATE_NORMAL);
			component.FireEvent(evt);
		}
	}
	
	public void EnterInteractionMode(string tool, int requiredAmount, GameObject targetObject, bool highlight = true, GameObject optionalFollowTarget = null)
	{
		gameObject.SetActive(true);
		
		// Only one object is highlighted at a time; switching targets unhighlights the previous
		// one first.
		if(_firstHit != null)
		{	
			unhighlightObject(_firstHit);
		}
		
		_firstHit = targetObject;

		if(highlight)
			highlightObject(targetObject);
			
		if(_toolUI == null)
		{
			_toolUI = SVUIManager.Instance.CreateUIElement<ToolInteractionWindow>(ToolUIPrefab);
		}
		
		// With an empty tool name, the window is created but not set up or positioned.
		if(!string.IsNullOrEmpty(tool))
		{
			_toolUI.Setup(tool, requiredAmount, targetObject.GetComponent<Collider>());
			
			SVUIFollowTarget followTarget = _toolUI.GetComponent<SVUIFollowTarget>();
			if(followTarget != null)
			{
				followTarget.Target = optionalFollowTarget == null ? targetObject.transform : optionalFollowTarget.transform;
			}
		}
	}
	public void EndInteractionMode()
	{
		if(_firstHit != null)
		{	
			unhighlightObject(_firstHit);
			_firstHit = null;
		}
		
		if(_toolUI != null)
		{
			Destroy(_toolUI.gameObject);
			_toolUI = null;
		}
		
		if(EndInteractionCallback != null)
		{
		    // Ending always reports false, even when no mode was active; completion reports true
		    // separately through OnToolComplete.
		    EndInteractionCallback(false);
		}
	}
	
    void OnToolComplete(ProtoMill interactData, int recipeIndex)
    {
        // The arguments are ignored, so any completion from the three subscribed stage types
        // reports success.
        if(EndInteractionCallback != null)
        {
		    EndInteractionCallback(true);
        }
    }
	
	public GameObject toolUIElement
	{
		get
		{
			if(_toolUI != null)
			{
				return _toolUI.gameObject;
			}
			
			return null;
		}
	}
	
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if(gesture.Phase == GesturePhase.End || gesture is SVTapEvent)
		{
			EndInteractionMode();
		}
		
		// Every gesture is reported unhandled, including those that ended the mode.
		return false; 
	}
}
