using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controller for the harvest window over a group of same-kind crops. It ends on any finger-up, tap
/// or ended gesture and reports the outcome through EndInteractionCallback.
/// </summary>
public class HarvestDragController : MonoBehaviour, IGestureListener
{
	#region Public Fields

	private GameObject _firstHit;

	public const string HARVEST_DRAG_TOOL = "harvest_drag_tool";
	private const int MIN_GROUP = 2;

	public static HarvestDragController _instance;

	public GameObject UIPrefab;

	public delegate void EndInteractionCallbackHandler(bool success);
	private HarvestDragWindow _toolUI;

	public EndInteractionCallbackHandler EndInteractionCallback;

	#endregion

	public static HarvestDragController Instance
	{
		get
		{
			return _instance;
		}
	}

	public bool IsSelected(GameObject go)
	{
		return go == _firstHit;
	}

	public HarvestDragWindow ToolUI
	{
		get
		{
			return _toolUI;
		}
	}

	#region MonoBehaviour Methods

	void Awake()
	{
		// The first instance stays the singleton. A later one only returns here, so it still
		// subscribes in Start and reacts to events.
		if (_instance != null)
		{
			return;
		}
		_instance = this;
	}

	// Use this for initialization
	void Start()
	{
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
		// Add stage complete listeners
		MillStage.ObjectToolCompleteTap += OnToolComplete;
		ObjectToolInteractStage.ObjectToolCompleteTap += OnToolComplete;
		ObstacleStage.ObstacleStageCompleteTap += OnToolComplete;
	}

	void OnDestroy()
	{
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		// Remove stage completion listeners
		MillStage.ObjectToolCompleteTap -= OnToolComplete;
		ObjectToolInteractStage.ObjectToolCompleteTap -= OnToolComplete;
		ObstacleStage.ObstacleStageCompleteTap -= OnToolComplete;
	}

	private void UIFrozenCallback(bool freeze)
	{
		if (freeze)
		{
			EndInteractionMode();
		}
	}

	/// <summary>
	/// This method is parented under TapToolController-- this is really for transforming the input control to SVInput.
	/// </summary>
	/// <param name="targetObject">Target object.</param>
	public bool EnterInteractionMode(GameObject targetObject, string groupName)
	{
		// With fewer than MIN_GROUP (2) entities in the group, nothing opens and false is
		// returned, so a single crop gets no window.
		HashSet<GameObject> worldEntities = SVEntitiesManager.GetWorldEntitiesByGroupName(groupName);
		
		if (worldEntities.Count >= MIN_GROUP)
		{
			gameObject.SetActive(true);
			// Save for comparison later
			_firstHit = targetObject;
			// Create the seed window
			if(_toolUI == null)
				_toolUI = SVUIManager.Instance.CreateUIElement<HarvestDragWindow>(UIPrefab);

			// Setup must run before the follow target is set, because it receives the same target
			// and group.
			_toolUI.Setup(targetObject, worldEntities);
			// Follow target
			SVUIFollowTarget followTarget = _toolUI.GetComponent<SVUIFollowTarget>();
			if (followTarget != null)
			{
				followTarget.Target = targetObject.transform;
			}
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// End interaction mode.
	/// </summary>
	public void EndInteractionMode()
	{
		if (_firstHit != null)
		{
			_firstHit = null;
		}

		if (_toolUI != null)
		{
			Destroy(_toolUI.gameObject);
			_toolUI = null;
		}

		// A cancel or close always reports false. Only a completed stage tap, in OnToolComplete,
		// reports true.
		if (EndInteractionCallback != null)
		{
			EndInteractionCallback(false);
		}

		// Whichever window was last interacted with starts its mill when the mode ends. It is then
		// cleared so the mill is not started twice.
		if (HarvestDragWindow.lastInteracted != null)
		{
			HarvestDragWindow.lastInteracted.AutoStartMill();
			HarvestDragWindow.lastInteracted = null;
		}

		SVTooltip.DismissAllTooltips();
	}

	/// <summary>
	/// Called when the stage completes tap complete.  Needs to notify an outside listener in order to run the proper
	/// call again passthrough that starts the recipe.
	/// </summary>
	private void OnToolComplete(ProtoMill interactData, int recipeIndex)
	{
		if (EndInteractionCallback != null)
		{
			EndInteractionCallback(true);
		}
	}

	#endregion MonoBehaviour Methods

	#region Accessors

	/// <summary>
	/// Gets the tool UI element.
	/// </summary>
	/// <value>The tool UI element.</value>
	public GameObject toolUIElement
	{
		get 
		{
			if (_toolUI != null)
			{
				return _toolUI.gameObject;
			}
			return null;
		}
	}

	#endregion
	
	public bool HandleGesture(SVGestureEvent gesture)
	{
		// Any ending gesture closes the window. Returning false never consumes the gesture, so
		// other listeners still receive it.
		if (gesture.Phase == GesturePhase.End || gesture is SVFingerUpEvent || gesture is SVTapEvent)
		{
			EndInteractionMode();
		}
		
		return false;
	}
}
