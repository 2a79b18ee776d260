/*
 * Shows one obstacle-clearing window over a target object, and ends that mode on a touch, on a UI
 * freeze or when a dialog opens. EnterInteractionMode reuses or creates the window, points it and
 * its follow component at the target, and enables gesture handling. EndInteractionMode destroys
 * the window, clears the flag, raises OnEndInteractionMode and dismisses tooltips.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// shows the obstacle clearing tool window for a target obstacle and closes it on touch
/// </summary>
public class ObstacleDragController : MonoBehaviour, IGestureListener
{
	public static ObstacleDragController _instance;

	public static event System.Action OnEndInteractionMode;
	public static void RaiseEndInteractionMode()
	{
		if (OnEndInteractionMode != null)
		{
			OnEndInteractionMode();
		}
	}

    public GameObject UIPrefab;

	public ObstacleClearWindow _toolUI;

	private bool interactionModeEnabled = false;

	#region Public

	public static ObstacleDragController Instance
	{
		get
		{
			return _instance;
		}
	}

	#endregion
	#region MonoBehaviour

	private void Awake()
	{
		// The first instance wins. Later ones leave the static untouched but still subscribe in
		// Start.
		if (_instance != null)
		{
			return;
		}

		_instance = this;
	}

	private void Start()
    {
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
		TormeVexNotifications.UIOpenDialog += TormeVexNotifications_UIOpenDialog;
	}

	private void OnDestroy()
	{
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		TormeVexNotifications.UIOpenDialog -= TormeVexNotifications_UIOpenDialog;
	}
	#endregion
	#region Events

	private void UIFrozenCallback(bool freeze)
	{
		if (freeze)
		{
			EndInteractionMode();
		}
	}

	#endregion
	#region Public

	/// <summary>
	/// start the obstacle matcher UI and mode
	/// </summary>
	/// <param name="targetObject"></param>
	/// <param name="data"></param>
	/// <returns></returns>
	public bool EnterInteractionMode(GameObject targetObject, ProtoObstacles data)
	{
		// Setup receives a one-element set holding just the target.
		HashSet<GameObject> set = new HashSet<GameObject>();
		set.Add(targetObject);
		this.gameObject.SetActive(true);

		// The window is reused across calls until EndInteractionMode destroys it.
		if (_toolUI == null)
		{
			_toolUI = SVUIManager.Instance.CreateUIElement<ObstacleClearWindow>(UIPrefab);
		}
		
		_toolUI.Setup(targetObject, set, data);
		// position new UI element
		SVUIFollowTarget follow = _toolUI.GetComponent<SVUIFollowTarget>();
		if (follow != null)
		{
			follow.Target = targetObject.transform;
		}
		interactionModeEnabled = true;
		return true;
	}

	public void HideSeedWindow()
	{
		if (_toolUI != null)
		{
			_toolUI.gameObject.SetActive(false);
		}
	}

	public void EndInteractionMode()
	{
		if (_toolUI != null)
		{
			Destroy(_toolUI.gameObject);
			_toolUI = null;
		}

		interactionModeEnabled = false;
		ObstacleDragController.RaiseEndInteractionMode();

		SVTooltip.DismissAllTooltips();
	}
	#endregion
	#region Private
	private void TormeVexNotifications_UIOpenDialog(string dialogId)
	{
		EndInteractionMode();
    }
	#endregion

	// IGestureListener
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if (!interactionModeEnabled)
		{
			return false;
		}

		// Any touch events will exit menu
		if (gesture.Phase == GesturePhase.End ||
			gesture is SVTapEvent ||
			gesture is SVFingerDownEvent)
		{
			EndInteractionMode();
		}

		return interactionModeEnabled;
	}
}
