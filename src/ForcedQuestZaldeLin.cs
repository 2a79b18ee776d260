/*
 * Restricts player input to one scripted target, such as a tutorial step that must be completed
 * before play continues. forcePhase stores the target name, gesture word, phase and minimum
 * duration in static fields, then classifies the target. The classifying helpers also switch
 * colliders on or off and hook button, tool or land-expansion callbacks. The IGestureListener
 * classes registered in Setup read elemType and those static fields to decide which gestures to
 * claim and which to forward. Whichever route completes the action calls ActionSatisfied, which
 * fires the pending callback once; activateState pushes this state and FreeState pops it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Category of the forced target; initElemType picks one, and the listener classes switch on it to
/// decide how a gesture is handled.
/// </summary>
public enum TargetElementType
{
    HUDElem = 0,
    Pick,
    UITool,
    GameObj,
    DialogButton,
    None,
    Any,
    LandExpansion
}

public class ForcedQuestZaldeLin : SVGameState
{

    public static ForcedQuestZaldeLin Instance;
    /// <summary>
    /// All forced-target data is static so the listener classes can read it without a reference to
    /// the state; initElemType overwrites every field in one call.
    /// </summary>
    public static TargetElementType elemType = TargetElementType.None;
	public static string validElement;
	public static string validGesture;
	public static GesturePhase phase;
	/// <summary>
	/// Invoked by ActionSatisfied and then set to null, so one assignment fires at most once.
	/// </summary>
	public static System.Action callback;
    /// <summary>
    /// Compared against a gesture's ElapsedTime in gestureDurationValid; the default of 0 lets any
    /// non-negative elapsed time pass.
    /// </summary>
    public static int gestureDuration;

    public ForcedQuestZaldeLin()
	{
	}
	void Awake()
	{
		// activateState, FreeState, toolCallback and the listener classes all go through Instance,
		// so this component must have woken before any of them run.
		Instance = this;
	}
	void OnDestroy()
	{
		Instance = null;
	}

    public override void Setup(){
        // These singletons are registered as this state's gesture listeners, with
        // InvalidTargetFlow added last.
        AddListener(NoTargetFlow.Instance);
		AddListener(ToolFlow.Instance);
		AddListener(ForceHUDFlow.Instance);
		AddListener(ForceDialogFlow.Instance);
		AddListener(ForceExpansionFlow.Instance);
		AddListener(GloomVacuumController.Instance);
		AddListener(ForceGameBoardFlow.Instance);
        AddListener(InvalidTargetFlow.Instance);
    }

	public void forcePhase(string gType, string elemName, int duration = 0){
		// This overload derives the phase from words in the gesture string through getPhase.
		initElemType(gType, getPhase(gType), elemName, duration);
	}
	public void forcePhase(string gestureType, GesturePhase gesturePhase, string elemName, int duration = 0){
		initElemType(gestureType, gesturePhase, elemName, duration);
	}
	/// <summary>
	/// The branches run in order, and each handler that is reached may change collider state even
	/// when it returns false. For example, handlePick always turns off pick clicking and sets pick
	/// colliders before handleHUD is tried. Once one handler returns true, the later ones are never
	/// called.
	/// </summary>
	private void initElemType(string gestureType, GesturePhase gesturePhase, string elemName, int duration = 0){
		validElement = elemName;
		validGesture = gestureType;
		phase = gesturePhase;
		gestureDuration = duration;
		if(handlePick()){
			elemType = TargetElementType.Pick;
		}
		else if(handleTool()){
			elemType = TargetElementType.UITool;
		}
		else if(handleHUD()){
			elemType = TargetElementType.HUDElem;
		}
		else if(handleDialog()){
			elemType = TargetElementType.DialogButton;
		}
		else if(GameActionUtils.FindObjectByName(elemName)){
			elemType = TargetElementType.GameObj;
		}
		else if(LandExpansionManager.Instance.GetLandExpansion(elemName) != null)
		{
			elemType = TargetElementType.LandExpansion;
			// LandExpansionCallback removes this subscription when the expansion reports
			// "completed".
			SVGameNotifications.LandExpansion += ForceExpansionFlow.Instance.LandExpansionCallback;
		}
		else if(elemName.ToLower() == "none"){
			elemType = TargetElementType.None;
		}
		else{
			elemType = TargetElementType.Any;
		}
	}
	/// <summary>
	/// Matching is by substring, checked in this order. For example, "drag_start" gives Begin,
	/// "hold_end" gives End, and a plain "tap" gives None, which ArePhaseAndGestureInvalid treats
	/// as accepting any phase.
	/// </summary>
	private GesturePhase getPhase(string gID){
		if(gID.Contains("begin") || gID.Contains("start"))
			return GesturePhase.Begin;
		if(gID.Contains("end"))
			return GesturePhase.End;
		if(gID.Contains("progress"))
			return GesturePhase.InProgress;
		return GesturePhase.None;
	}
	private bool isDebugButton(GameObject go)
	{
		// skip the debug button
		return go.name == "DebugPanelButton";
	}
	/// <summary>
	/// Walks every collider of every registered HUD except the active toaster's. Colliders on the
	/// target path are enabled and all the others are disabled. The method returns true if at least
	/// one collider matched, and in that case it also re-activates the current HUD.
	/// </summary>
	private bool handleHUD(){
		bool retVal = false;
		if(!!SVUIManager.Instance.CurrentHud){
			List<Collider> colliders = getHUDColliders();
			foreach(Collider col in colliders){
				if (isDebugButton(col.gameObject))
				{
					continue;
				}
				if(!GameActionUtils.isValidPath(col.gameObject, validElement)){
					col.enabled = false;
				}
				else{
					col.enabled = true;
					retVal = true;
					SVUIManager.Instance.CurrentHud.gameObject.SetActive(true);
					// Removing the handler before adding it keeps it subscribed only once, even if
					// the loop matches several colliders or forcePhase is called again.
					TormeVexNotifications.ButtonAction -= OnButtonAction;
                    TormeVexNotifications.ButtonAction += OnButtonAction;
				}
			}
		}
		return retVal;
	}
	/// <summary>
	/// Finds the target, climbs to the parent of its enclosing SVDialog, and disables every
	/// collider below that point. It then re-enables the colliders of each descendant whose path
	/// matches the target. The result is true only if a matching descendant has at least one
	/// collider.
	/// </summary>
	private bool handleDialog(){
		bool retVal = false;
		GameObject go = GameActionUtils.FindObjectByName(validElement);
		if(go==null)
			return retVal;
		Transform dialogTrans = null;
		SVDialog dialog = go.GetComponentInParent<SVDialog>();
		if(dialog != null)
		{
			dialogTrans = dialog.transform;
			// Using the dialog's parent means sibling objects under the same root are locked as
			// well.
			if(dialogTrans!= null && dialogTrans.transform.parent != null)
				dialogTrans = dialogTrans.transform.parent;
		}
		if(dialogTrans != null)
		{
			List<Collider> colliders =  getDialogColliders(dialogTrans.gameObject);
			foreach(Collider col in colliders){
				col.enabled = false;
			}
			List< GameObject> childrens = GetChildrenWithName(validElement, dialogTrans);
			if(childrens != null)
			{
				foreach(GameObject child in childrens)
				{
					Collider[] childColliders = child.GetComponentsInChildren<Collider>(true);
					foreach(Collider col in childColliders)
					{
						col.enabled = true;
						retVal = true;
						// For a UIButton, completion is wired to the button's own onClick list as
						// a delegate flagged oneShot. Other buttons are detected through the
						// global ButtonAction notification instead.
						UIButton button =child.GetComponent<UIButton>();
						if(button != null)
						{
							EventDelegate act = new EventDelegate(OnDialogButtonAction, true);
							act.oneShot = true;
							button.onClick.Add(act);
						}
						else
						{
							TormeVexNotifications.ButtonAction -= OnDialogButtonAction;
							TormeVexNotifications.ButtonAction += OnDialogButtonAction;
						}
					}
				}
			}
		}
		return retVal;
	}
	/// <summary>
	/// Depth-first search into one shared list. A match does not stop the descent, so nested
	/// matches are all collected. Example: if both A and its child A/B match, the list is [A, A/B].
	/// </summary>
	private List<GameObject> GetChildrenWithName(string name, Transform parent, List<GameObject> list = null)
	{
		if(list == null)
			list = new List<GameObject>(0);
		foreach (Transform child in parent)
		{
			if(GameActionUtils.isValidPath(child.gameObject, name))
				list.Add(child.gameObject);
			GetChildrenWithName(name, child, list);
		}
		return list;
	}
	/// <summary>
	/// Shared completion for dialog targets: removes the guide arrow, then reports the action done.
	/// </summary>
	public void OnDialogButtonAction(){
		BouncyArrow.RemoveArrow();
		ActionSatisfied();
	}
	private void OnDialogButtonAction(SVButtonAction button)
	{		
		// handleDialog enables the colliders under the target too, so a button there counts.
		Transform target = button != null ? button.transform : null;
		while(target != null && !GameActionUtils.isValidPath(target.gameObject, validElement))
			target = target.parent;
		// The handler unsubscribes first, so later button presses do not satisfy the action again.
		if(target != null)
        {
			TormeVexNotifications.ButtonAction-= OnDialogButtonAction;
			OnDialogButtonAction();
        }
	}
	private void OnButtonAction(SVButtonAction button)
	{
		// Only a press on an object whose own path matches counts here. Unlike the dialog handler,
		// this one does not walk up the parents.
		if(button!= null && button.gameObject != null && GameActionUtils.isValidPath(button.gameObject, validElement))
        {
			TormeVexNotifications.ButtonAction-= OnButtonAction;
			ActionSatisfied();
        }
	}
	/// <summary>
	/// The return value depends only on whether the open pick window matches the target. Board
	/// picks get their colliders set to match the target, but they never make the method return
	/// true.
	/// </summary>
	private bool handlePick(){
		bool result = false;
		SVGuitarPickManager.Instance.disablePickClicking();
		// handle the is this the right card being dragged into the window
		PickWindow pw = PickWindowManager.Instance.currentWindow();
		if(pw != null){
			GameObject pickElem = PickWindowManager.Instance.pickUIElement;
			Collider pickCol = pickElem.GetComponentInChildren<Collider>();
			// The pick UI element stays clickable only when the current window is the target.
			pickCol.enabled = GameActionUtils.isValidPath(pw.gameObject, validElement);
			result = GameActionUtils.isValidPath(pw.gameObject, validElement);
		}
		// handle is this the right obj to click on
		GameObject[] picks = SVGuitarPickManager.Instance.getPicksOnBoard();
		foreach(GameObject pick in picks){
			// we should only need to do enabled on the collider, but for some reason the collider
			// is not visible for the editor, so we force it here.
			Collider[] cols = pick.GetComponentsInChildren<Collider>(true);
			foreach(Collider col in cols){
				col.enabled = GameActionUtils.isValidPath(pick, validElement);
			}
		}
		return result;
	}
	/// <summary>
	/// Uses ToolInteractController's tool element when it has one, otherwise
	/// GloomVacuumController's. An inactive or missing element returns false and changes nothing. A
	/// non-matching element has its first child collider disabled.
	/// </summary>
	private bool handleTool()
	{
		bool result = false;
		GameObject toolUIElement = ToolInteractController.Instance.toolUIElement;
		if(toolUIElement == null)
		{
			toolUIElement = GloomVacuumController.Instance.toolUIElement;
		}

		if( toolUIElement != null && toolUIElement.activeSelf )
		{
			if( GameActionUtils.isValidPath( toolUIElement , validElement ) )
			{
				result = true;
				ToolFlow.onPrematureToolEnd = false;
				// Both controllers get the same end handler, so whichever one ends the interaction
				// reports back through toolCallback.
				ToolInteractController.Instance.EndInteractionCallback = new ToolInteractController.EndInteractionCallbackHandler( toolCallback );
				GloomVacuumController.Instance.EndInteractionCallback = new GloomVacuumController.EndInteractionCallbackHandler( toolCallback );
			}
			else if( toolUIElement.GetComponentInChildren<Collider>() != null )
			{
				toolUIElement.GetComponentInChildren<Collider>().enabled = false;
			}
		}
		return result;
	}
	/// <summary>
	/// Clears both handlers so that only the first ending reports. It records a failed end in
	/// ToolFlow.onPrematureToolEnd before satisfying the action. Interaction mode is ended here
	/// only on success.
	/// </summary>
	private void toolCallback(bool success)
	{
		ToolInteractController.Instance.EndInteractionCallback = null;
		GloomVacuumController.Instance.EndInteractionCallback = null;
        ToolFlow.onPrematureToolEnd = !success;
		Instance.ActionSatisfied();
		if( success )
		{
			ToolInteractController.Instance.EndInteractionMode();
		}
	}

	public override void OnEnterState(){
		base.OnEnterState();
		// On entering, every lockable collider is switched off. The forcePhase handlers then
		// switch back on only the target.
		enableAllTypes(false);
	}
	public override void OnExitState(){
		base.OnExitState();
		enableAllTypes(true);
	}

    /// <summary>
    /// While FTUE is active, this re-locks all colliders and resets elemType to None, so
    /// NoTargetFlow claims gestures until the next forcePhase call.
    /// </summary>
    public void ActionSatisfied(){
		if(FTUEManager.IsFTUEActive())
		{
			enableAllTypes(false);
			elemType = TargetElementType.None;
		}
		
		if(callback!=null)
        {
			callback();
			callback = null;
        }
    }
	/// <summary>
	/// Gathers colliders from every HUD in HudList, including inactive ones. The active toaster's
	/// colliders are taken out, so neither handleHUD nor enableAllTypes touches the toaster.
	/// </summary>
	private List<Collider> getHUDColliders(){
		List<Collider> allColliders = new List<Collider>(0);
		Dictionary<string, SVHud> dict = SVUIManager.Instance.HudList;
		foreach(KeyValuePair<string, SVHud>kvp in dict){
			allColliders.AddRange( kvp.Value.gameObject.GetComponentsInChildren<Collider>(true));
		}
		SVToaster toaster = SVToaster.ActiveToaster;
		if(toaster != null)
		{
			Collider[] colliders = toaster.GetComponentsInChildren<Collider>(true);
			foreach(Collider col in colliders)
			{
				if(allColliders.Contains(col))
					allColliders.Remove(col);
			}
		}
		return allColliders;
	}
	private List<Collider> getDialogColliders(GameObject dialog){
		List<Collider> allColliders = new List<Collider>(0);
		allColliders.AddRange(dialog.GetComponentsInChildren<Collider>(true));
		return allColliders;
	}
	/// <summary>
	/// Applies one enabled flag to all HUD colliders except the debug button, to each progress
	/// bar's collider, to the open pick window's element and to pick clicking. It also covers
	/// ToolInteractController's tool collider.
	/// </summary>
	private void enableAllTypes(bool enabled){
		List<Collider> colliders = getHUDColliders();
		foreach(Collider col in colliders){
			if (isDebugButton(col.gameObject))
			{
				continue;
			}
			col.enabled = enabled;
		}
		
		foreach (FarmSceneProgressBar snapshotBar in FarmSceneProgressBar.Instances)
		{
			if (snapshotBar == null) { continue; }

			Collider collider = snapshotBar.GetComponent<Collider>();
			if (collider == null) { continue; }

			collider.enabled = enabled;
		}
		
		if(PickWindowManager.Instance!=null){
			PickWindow pw = PickWindowManager.Instance.currentWindow();
			if(pw != null){
				GameObject pickElem = PickWindowManager.Instance.pickUIElement;
				Collider pickCol = pickElem.GetComponentInChildren<Collider>();
				pickCol.enabled = enabled;
			}
		}
		if(SVGuitarPickManager.Instance != null){
			if(enabled)
				SVGuitarPickManager.Instance.enablePickClicking();
			else
				SVGuitarPickManager.Instance.disablePickClicking();
		}
		GameObject toolUIElement = ToolInteractController.Instance.toolUIElement;
		if(toolUIElement!=null){
			Collider toolCol = toolUIElement.GetComponentInChildren<Collider>();
			if(toolCol!= null){
				toolCol.enabled = enabled;
			}
		}
	}
    
	/// <summary>
	/// The gesture word is tested in this order: tap, drag, pinch, hold. Example: "hold" accepts
	/// either a finger-hover or a hold event. A word with none of these accepts any non-null
	/// gesture. validGesture must already be set by forcePhase.
	/// </summary>
	public static bool gestureMatch(SVGestureEvent gesture){
		if(validGesture.Contains("tap")){
			return gesture is SVTapEvent;
		}
		else if(validGesture.Contains("drag")){
			return gesture is SVDragEvent;
		}
		else if(validGesture.Contains("pinch")){
			return gesture is SVPinchEvent;
		}
		else if(validGesture.Contains("hold")){
			bool finger = gesture is SVFingerHoverEvent;
			bool hold = gesture is SVHoldEvent;
			return finger || hold;
		}
		else 
			return gesture != null;
    }
    /// <summary>
    /// Only drag, hold and finger-hover events carry a duration check. Example: with
    /// gestureDuration 2, a hold whose ElapsedTime is 1.5 fails. Every other event type passes.
    /// </summary>
    public static bool gestureDurationValid(SVGestureEvent g)
    {
        if (g is SVDragEvent)
        {
            return (g as SVDragEvent).eventSource.ElapsedTime >= gestureDuration;
        }
        else if (g is SVHoldEvent)
        {
            return (g as SVHoldEvent).eventSource.ElapsedTime >= gestureDuration;
        }
		else if (g is SVFingerHoverEvent)
		{
			return (g as SVFingerHoverEvent).ElapsedTime >= gestureDuration;
		}
        return true;
    }
    public static ForcedQuestZaldeLin activateState() {
		ForcedQuestZaldeLin zaldeLin = ForcedQuestZaldeLin.Instance;
		SVGameState curState = SVGameStateManager.Instance.CurrentState();
		// The state is pushed only when it is not already on top, so calling this repeatedly does
		// not stack duplicates.
		if (curState != zaldeLin) {
			SVGameStateManager.Instance.PushGameState(zaldeLin);
		}
		return zaldeLin;
	}
	
	/// <summary>
	/// Looks up a state component by its type name on the state manager and switches to that
	/// state's HUD prefab. It then refreshes each resource display from the "currency" inventory.
	/// An unknown name does nothing.
	/// </summary>
	public static void switchHud(string stateName){
		SVGameState state = SVGameStateManager.Instance.GetComponent(stateName) as SVGameState;
		if( state != null )
        {
			SVUIManager.Instance.SwitchHUD(state.HudPrefab);
			SVInventory sInv = SVPlayer.Instance.GetInventory("currency");
			SVHud hud = SVUIManager.Instance.CurrentHud;
			foreach (SVHudResourceDisplay rDisplay in hud.ResourceDisplays)
			{
				int amount = sInv.GetCount(rDisplay.ResourceName);
				rDisplay.SetDisplayAmount(rDisplay.ResourceName, amount, 0);
			}
		}
    }

	public static void FreeState() {
		ForcedQuestZaldeLin zaldeLin = ForcedQuestZaldeLin.Instance;
		SVGameState curState = SVGameStateManager.Instance.CurrentState();
		// The state is popped only when it is on top, so it never pops some other state.
		if (curState == zaldeLin) {
			SVGameStateManager.Instance.PopGameState();
		}
	}
}
/* *****************************************************************
 * ForceHUdFlow
 * *****************************************************************/
public class ForceHUDFlow : IGestureListener{
	protected static ForceHUDFlow _instance;
	public static ForceHUDFlow Instance
	{
		get
		{
			// Lazily created on first access; a single shared instance is registered as a
			// listener.
			return _instance ?? (_instance = new ForceHUDFlow());
		}
	}
	public bool HandleGesture(SVGestureEvent gesture){
		bool result = false;
		// The double negation goes through Unity's object-to-bool conversion, which is false when
		// the HUD is missing or destroyed.
		if(ForcedQuestZaldeLin.elemType == TargetElementType.HUDElem && !!SVUIManager.Instance.CurrentHud){
			result = true;
		}
		return result;
	}
}
/* *****************************************************************
 * ForceDialog Flow
 * *****************************************************************/
public class ForceDialogFlow : IGestureListener{
	protected static ForceDialogFlow _instance;
	public static ForceDialogFlow Instance
	{
		get
		{
			return _instance ?? (_instance = new ForceDialogFlow());
		}
	}
	public bool HandleGesture(SVGestureEvent gesture){
		bool result = false;
		// Claims the gesture for dialog targets, but only while a HUD exists.
		if(ForcedQuestZaldeLin.elemType == TargetElementType.DialogButton && !!SVUIManager.Instance.CurrentHud){
			result = true;
		}
		return result;
	}
}
/* *****************************************************************
 * ToolFlow
 * *****************************************************************/
public class ToolFlow : IGestureListener{
	protected static ToolFlow _instance = null;

	/// <summary>
	/// Set by toolCallback to the opposite of the tool's success flag.
	/// </summary>
	public static bool onPrematureToolEnd = false;

	public static ToolFlow Instance
    {
        get
        {
			return _instance ?? (_instance = new ToolFlow());
        }
	}
	/// <summary>
	/// For tool targets, every gesture is claimed. Taps are consumed, and other gestures are
	/// forwarded to whichever tool controller currently has a tool element, with
	/// ToolInteractController tried first.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture){
		if(ForcedQuestZaldeLin.elemType == TargetElementType.UITool)
		{
			GameObject toolUIElement = null;
			if(!(gesture is SVTapEvent))
			{
				toolUIElement = ToolInteractController.Instance.toolUIElement;
				if(toolUIElement != null)
				{
					ToolInteractController.Instance.HandleGesture(gesture);
				}
				if(toolUIElement == null)
				{
					toolUIElement = GloomVacuumController.Instance.toolUIElement;
					if(toolUIElement != null)
					{
						GloomVacuumController.Instance.HandleGesture(gesture);
					}
				}
			}
			return true;
		}
		return false;
	}
}
/* *****************************************************************
 * NoneFlow
 * *****************************************************************/
public class NoTargetFlow : IGestureListener
{
	protected static NoTargetFlow _instance;
	public static NoTargetFlow Instance
	{
		get
		{
			return _instance ?? (_instance = new NoTargetFlow());
		}
	}
	public bool HandleGesture(SVGestureEvent gesture){
		// Claims every gesture while there is no target.
		if(ForcedQuestZaldeLin.elemType == TargetElementType.None)
		{
			return true;
		}
		return false;
	}
}
/* *****************************************************************
 * InvalidTargetFlow
 * *****************************************************************/
public class InvalidTargetFlow : IGestureListener
{
	protected static InvalidTargetFlow _instance;
	public static InvalidTargetFlow Instance
	{
		get
		{
			return _instance ?? (_instance = new InvalidTargetFlow());
		}
	}
	public bool HandleGesture(SVGestureEvent gesture){
		if(ForcedQuestZaldeLin.elemType != TargetElementType.None &&
			ForcedQuestZaldeLin.elemType != TargetElementType.Any){
			//blocked.
		}
		// Returns true for every gesture, whatever elemType is.
		return true;
	}
}
/* *****************************************************************
 * ForceExpansionFlow
 * *****************************************************************/
public class ForceExpansionFlow : IGestureListener
{
	protected static ForceExpansionFlow _instance;
	public static ForceExpansionFlow Instance
	{
		get
		{
			return _instance ?? (_instance = new ForceExpansionFlow());
		}
	}

	/// <summary>
	/// For land-expansion targets, a gesture is claimed when it hits an object. A tap is converted
	/// from map position to an obstruction cell and then to an expansion cell. A tap on the target
	/// expansion starts its flow; a tap anywhere else is claimed and ignored.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture)
	{
		bool result = false;
		if(ForcedQuestZaldeLin.elemType == TargetElementType.LandExpansion)
		{
			if(EntityTouchController.Instance.GestureHitsAnyObject(gesture)){
				result = true;
			}
			if(gesture is SVTapEvent)
			{
				// Each conversion feeds the next: world position, then obstruction-grid indices,
				// then expansion-grid indices. Those indices are used to look up the tapped
				// expansion.
				Vector3 mapPos = LandExpansionManager.MapToWorldSpace(gesture.Position);
				
				int obsX = SVObstructionManager.IsoToObstructionX(mapPos.x);  
				int obsZ = SVObstructionManager.IsoToObstructionZ(mapPos.z);    

				int expX = LandExpansionManager.ObstructionToExpansionX(obsX); 
				int expZ = LandExpansionManager.ObstructionToExpansionZ(obsZ); 
				LandExpansionManager landExpMngr = LandExpansionManager.Instance;
				if(landExpMngr) {
					ProtoLandExpansion targetProto = landExpMngr.GetLandExpansion(ForcedQuestZaldeLin.validElement);
					ProtoLandExpansion proto = landExpMngr.GetLandExpansion(expX, expZ);
					// The null check keeps an empty tile from matching when the target name
					// resolves to no expansion.
					if(proto != null && 	proto==targetProto)
					{
						BouncyArrow.RemoveArrow();
						InitiateFlow();
					}
					else
					{
						result = true;
					}
				}
			}
		}
		return result;
	}
	public void LandExpansionCallback(string key, string eventId)
	{
		// Other event ids leave the subscription in place, so only completion satisfies the
		// action.
		if( eventId != "completed") return;
		SVGameNotifications.LandExpansion -= LandExpansionCallback;
		ForcedQuestZaldeLin.Instance.ActionSatisfied();
	}
	public static void InitiateFlow(){
		LandExpansionManager landExpMngr = LandExpansionManager.Instance;
		// Opens the target expansion as if the player had tapped it.
		ProtoLandExpansion targetProto = landExpMngr.GetLandExpansion(ForcedQuestZaldeLin.validElement);
		
		landExpMngr.OnTapWorld(targetProto);
	}
}
/* *****************************************************************
 * ForceGameboardFlow
 * *****************************************************************/
public class ForceGameBoardFlow : IGestureListener
{
	protected static ForceGameBoardFlow _instance;
	public static ForceGameBoardFlow Instance
	{
		get
		{
			return _instance ?? (_instance = new ForceGameBoardFlow());
		}
	}
	/// <summary>
	/// Returns true when a required phase is set and the gesture's phase differs, or when the
	/// gesture type fails gestureMatch.
	/// </summary>
	protected bool ArePhaseAndGestureInvalid(SVGestureEvent gesture){
		if( (ForcedQuestZaldeLin.phase != GesturePhase.None) && (gesture.Phase != ForcedQuestZaldeLin.phase ) ){
			return true;
		}
		if(ForcedQuestZaldeLin.gestureMatch(gesture) == false){
			return true;
		}
		return false;
    }
	/// <summary>
	/// A hover exit counts as finishing on the target when the hovered selection matches the target
	/// path, or when nothing is selected.
	/// </summary>
	private bool isHoverEnd(SVGestureEvent g){
		if(g is SVFingerHoverEvent && (g as SVFingerHoverEvent).hoverPhase == HoverPhase.Exit){
			GameObject selection = (g as SVFingerHoverEvent).eventSource.Selection;
			if(selection!=null)return GameActionUtils.isValidPath(selection, ForcedQuestZaldeLin.validElement);
			else return true;
		}
		return false;
	}
	/// <summary>
	/// Returns false while the cloud-sync resolve dialog is open, so input goes elsewhere. A named
	/// target claims every gesture, but only a correct gesture on it is forwarded and can complete
	/// the step.
	/// </summary>
	public bool HandleGesture(SVGestureEvent gesture){
		if(SVUIManager.Instance.GetOpenDialogByType<Farm2CloudSyncResolveDialog>() != null)
			return false; // Other tutorial will handle for this
		bool retVal = false;
		GameObject go = GameActionUtils.FindObjectByName(ForcedQuestZaldeLin.validElement);
		if(go != null)
		{
			retVal = true;
			// A wrong phase or gesture type is still claimed with true, so it is swallowed rather
			// than passed on.
			if(ArePhaseAndGestureInvalid(gesture))
            {
				return retVal;
            }
			if(EntityTouchController.Instance.GestureHitsObject(gesture, go) || isHoverEnd(gesture)){
				EntityTouchController.Instance.HandleGestureOnObject(gesture, go);
				// A hit on the object is forwarded even when it is too short; only a long enough
				// one completes the step.
				if(ForcedQuestZaldeLin.gestureDurationValid(gesture))
					ForcedQuestZaldeLin.Instance.ActionSatisfied();
			}
			else if(GroundInteractionController.Instance.GestureHitsGround(gesture, go)){
				// strange that we handle this the way we do
				GroundInteractionController.Instance.HandleGesture(gesture);
				// A ground hit completes the step without any duration check.
				ForcedQuestZaldeLin.Instance.ActionSatisfied();
			}
			// Sea sector is a special case where obect is not an entity, but we still want to allow the tutorial to exit
			// based on the sector it tapped
			else if(IsSeaSector()){
				TreasureHuntingManager thManager = TreasureHuntingManager.Instance;
				if(thManager && thManager.IsValidSectorTap(gesture, ForcedQuestZaldeLin.validElement))
				{
					BouncyArrow.RemoveArrow();
					thManager.HandleGesture(gesture);
					ForcedQuestZaldeLin.Instance.ActionSatisfied();
					retVal = true;
				}
			}
		}
		else if(ForcedQuestZaldeLin.elemType == TargetElementType.Any && !ArePhaseAndGestureInvalid(gesture) ){
			if(ForcedQuestZaldeLin.gestureDurationValid(gesture))
				ForcedQuestZaldeLin.Instance.ActionSatisfied();
			retVal = true;
		}
		else if(ForcedQuestZaldeLin.elemType == TargetElementType.LandExpansion)
		{
			retVal = true;
		}
		return retVal;
	}

	/// <summary>
	/// Treats the target name as a sector code when it is exactly two comma-separated integers.
	/// Example: "3,7" gives true, while "3,7,1" and "a,7" give false.
	/// </summary>
	private bool IsSeaSector()
	{
		int x,y;
		string locationCode = ForcedQuestZaldeLin.validElement;
		string[] elements = locationCode.Split(new Char[] { ',' });
		if(elements.Length != 2)
			return false;
		bool retVal = true;
		retVal &= int.TryParse(elements[0], out x);
		retVal &= int.TryParse(elements[1], out y);
		return retVal;
	}
}
