/*
 * Forces a tool drag onto a target. A land expansion with that name is highlighted and tapped
 * through LandExpansionManager; otherwise the named world object receives a tap. The resulting
 * tool UI is remembered, and the forced quest state shows the drag phase on it. onFinish then
 * either completes or restarts the sequence when the tool use ended early.
 */
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class ForceUseToolAction : PelneVexActionController
{
	public string itemName;
	
	private ToolInteractionWindow _toolpick;
	
	public ForceUseToolAction(PelneVexAction data) : base(data) 
	{
		itemName = data.param1;
	}

	public override void Start() 
	{
		ProtoLandExpansion le = LandExpansionManager.Instance.GetLandExpansion(itemName);
		if (le != null)
		{
			LandExpansionManager mgr = LandExpansionManager.Instance;
			ProtoLandExpansion data = mgr.GetLandExpansion(itemName);
			if (mgr != null && data != null)
			{	
				mgr.HighlightPollution(itemName);
				mgr.OnTapWorld(data);
			}
			
			_toolpick = GloomVacuumController.Instance.ToolUI;
		}
		else
		{
			// Find the target interactible object
			GameObject go = GameActionUtils.FindObjectByName(itemName);
			if(go != null)
			{
				SVTouchDelegate del = go.GetComponent<SVTouchDelegate>();
				if(del != null)
				{
					del.OnTouch(new SVTapEvent(null));
				}
			}
			else
			{
				GameProtoActions.LogError("ForceUseToolAction could not find target game object: " + itemName);
				return;
			}

			_toolpick = ToolInteractController.Instance.ToolUI;
		}

		// Either branch can leave no tool UI; Start then logs and returns without completing.
		if(_toolpick == null)
		{
			// No tool pick for the interaction
			GameProtoActions.LogError("ForceUseToolAction tool pick is not present: " + itemName);
			return;
		}

		// Force show tutorial arrows for dragging tool onto the item
		ForcedQuestZaldeLin qfs = ForcedQuestZaldeLin.activateState();
		qfs.forcePhase("drag", _toolpick.gameObject.name);
		ForcedQuestZaldeLin.callback = onFinish;
	}

	private void onFinish()
	{
		if (ToolFlow.onPrematureToolEnd)
		{
			// The restarted sequence is stored back, so an early tool end repeats the sequence
			// instead of completing this action.
			this.Sequence = this.Sequence.Restart();
		}
		else
		{
			this._isComplete = true;
		}
	}

	public override void ForceComplete()
	{
		base.ForceComplete();
		if(_hasStarted && _toolpick != null)
		{
			_toolpick.DoInteraction();
		}
	}
}
