/*
 * Runs an interaction mode for a habitat feed window: entering sets up a window that follows the
 * target, and ending destroys it and raises a static event. The mode ends when the UI freezes, a
 * dialog opens, or a gesture ends, taps or puts a finger down. While the mode is active, other
 * gestures are reported as handled.
 */
using UnityEngine;

public class CritterHabitatDragController : MonoBehaviour, IGestureListener
{
	public static event System.Action OnEndInteractionMode;
	public static void RaiseEndInteractionMode() {if (OnEndInteractionMode != null) OnEndInteractionMode();}
	/// <summary>
	/// Only the first instance to wake fills this; later instances leave it unchanged.
	/// </summary>
	public static CritterHabitatDragController _instance;
	public static CritterHabitatDragController Instance { get { return _instance; } }
	
	public GameObject UIPrefab;
	public CritterHabitatFeedWindow _toolUI;
	
	private bool interactionModeEnabled;
	
	void Awake()
	{
		if (_instance == null)
			_instance = this;
	}

	void Start()
	{
		TormeVexNotifications.UIFrozen += UIFrozenCallback;
		TormeVexNotifications.UIOpenDialog += TormeVexNotifications_UIOpenDialog;
	}
	
	void OnDestroy()
	{
		TormeVexNotifications.UIFrozen -= UIFrozenCallback;
		TormeVexNotifications.UIOpenDialog -= TormeVexNotifications_UIOpenDialog;
	}
	
	private void UIFrozenCallback(bool freeze)
	{
		if (freeze) EndInteractionMode();
	}
	
	public bool EnterInteractionMode(GameObject targetObject, ProtoCritterHabitat data)
	{
		gameObject.SetActive(true);
		
		// The window is reused across entries; HideSeedWindow only deactivates it, so a hidden
		// window is set up again here.
		if (_toolUI == null)
			_toolUI = SVUIManager.Instance.CreateUIElement<CritterHabitatFeedWindow>(UIPrefab);
		_toolUI.Setup(targetObject, data);
		
		SVUIFollowTarget follow = _toolUI.GetComponent<SVUIFollowTarget>();
		if (follow != null)
			follow.Target = targetObject.transform;
		
		interactionModeEnabled = true;
		return true;
	}
	
	public void HideSeedWindow()
	{
		if (_toolUI != null)
			_toolUI.gameObject.SetActive(false);
	}
	
	public void EndInteractionMode()
	{
		if (_toolUI != null)
		{
			Destroy(_toolUI.gameObject);
			_toolUI = null;
		}
		
		interactionModeEnabled = false;
		RaiseEndInteractionMode();
	}
	
	private void TormeVexNotifications_UIOpenDialog(string dialogId)
	{
		EndInteractionMode();
	}
	
	public bool HandleGesture(SVGestureEvent gesture)
	{
		if(!interactionModeEnabled)
			return false;
		
		if (gesture.Phase == GesturePhase.End || gesture is SVTapEvent || gesture is SVFingerDownEvent)
			EndInteractionMode();
		// After an ending gesture this is false, so that gesture is reported as not handled.
		return interactionModeEnabled;
	}
}
