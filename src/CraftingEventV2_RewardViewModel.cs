/*
 * Shows the current phase's rewards and lets the player collect them by firing a trigger on the
 * event's state machine. That trigger advances to the next phase or, on the last phase, completes
 * the event. The getters and collect read _eventContext without a null check, so they assume
 * Initialize received one EventContext.
 */
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;

[Unbindable]
public class CraftingEventV2_RewardViewModel : ViewModelBase, IHardwareBackButtonHandler
{
	protected CraftingEventV2Manager.EventContext _eventContext;
	
	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
		// Clearing both flags keeps the dialog open on a back press; only the info toaster is
		// shown.
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
	}
	
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		if (models.Length != 1 || !(models[0] is CraftingEventV2Manager.EventContext))
		{
			return;
		}

		_eventContext = models[0] as CraftingEventV2Manager.EventContext;
		// Refreshes every binding once the context is set.
		NotifyAllPropertiesChanged();
	}

	public KeyValuePair<string, int>[] rewardIds
	{
		get
		{
			return _eventContext.CurrentPhase.rewards.ToArray();
		}
	}

	// Dictates the icon shown in the view
	public string rewardIcon
	{
		get 
		{
			return _eventContext.CurrentPhase.rewardIcon; 
		}
	}

	public string rewardLabel
	{
		get
		{
			return _eventContext.CurrentPhase.rewardName;
		}
	}

	public bool isLastPhase
	{
		get
		{
			return _eventContext.IsLastPhase;
		}
	}
	
	public void collect()
	{
		var machine = _eventContext.Machine as Solid.State.SolidMachine<CraftingEventV2Manager.Trigger>;
		
		// Phase has been finalized and we collect the reward. Event will then fast forward to end.
		if (_eventContext.IsLastPhase)
		{
			machine.Trigger(CraftingEventV2Manager.Trigger.CompleteEvent);
		}
		// Move to the next phase
		else
		{
			machine.Trigger(CraftingEventV2Manager.Trigger.CompletePhase);
		}
	}
}
