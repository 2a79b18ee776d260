/*
 * Shows the reward earned for the current phase and is bound with one event context; any other
 * model leaves _eventContext unset without logging. Reward ids, icon, label and prefab are read
 * from the current phase on every access. collect fires CompleteEvent on the context's state
 * machine for the last phase and CompletePhase otherwise. The hardware back button only shows an
 * info toaster and turns off both back handling and engine dialog closing.
 */
using System.Collections.Generic;
using System.Linq;

[Unbindable]
public class Connect4EventV2_RewardViewModel : ViewModelBase, IHardwareBackButtonHandler
{	
	protected Connect4EventV2Manager.EventContext _eventContext;
	
	public Connect4EventV2_RewardViewModel()
	{
	}

	public void OnHardwareBackButtonPressed(ref BackButtonFlags flags)
	{
		ToasterHelper.ShowInfoToaster(Legacy.Wellezo.Dravalin.ZLocalization.ZLoc.T2("Dialogs", "Toaster_BackButtonDisabled"));
		flags.BackButtonEnabled = false;
		flags.CloseDialogInEngine = false;
	}

	public override void Initialize(ViewModelBase parent, params object[] models )
	{
		base.Initialize(parent, models);
		
		//Validate context
		if (models.Length != 1 ||  !(models[0] is Connect4EventV2Manager.EventContext))
		{
			return;		
		}
		
		_eventContext = models[0] as Connect4EventV2Manager.EventContext;
	}
	
	public KeyValuePair<string, int>[] rewardIds
	{
		get
		{
			return this._eventContext.CurrentPhase.rewards.ToArray();
		}
	}

	public string rewardIdsAsString
	{
		get
		{
			string ids = string.Empty;
			
			// Joins the reward ids with commas and no trailing comma; e.g. ids A and B give "A,B".
			// Each read of rewardIds copies the list again.
			for (var i = 0; i < this.rewardIds.Length; i++)
			{
				var reward = this.rewardIds[i];
				ids += reward.Key;
				
				if (i != this.rewardIds.Length -1)
				{
					ids += ",";
				}
			}
			
			return ids;
		}
	}
	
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
	
	
	public string rewardPrefab
	{
		get
		{
			if(rewardIds != null)
			{
				// Returns the visual UI of the first reward id that resolves to visual data, or an
				// empty string when none does.
				foreach (var reward in rewardIds)
				{
					IProtoVisual visual = PelneVexDatabase.GetDataByTypeAndId<IProtoVisual>(reward.Key);
					if (visual != null)
						return visual.visualUI;
				}				
			}
			
			return string.Empty;
		}
	}
	
	public void collect()
	{
		var machine = (this._eventContext.Machine as Solid.State.SolidMachine<Connect4EventV2Manager.Trigger>);

		// The last phase ends the whole event, while any earlier phase only completes that phase.
		if 	(this._eventContext.IsLastPhase)
		{
			machine.Trigger(Connect4EventV2Manager.Trigger.CompleteEvent);
		}
		else
		{
			machine.Trigger(Connect4EventV2Manager.Trigger.CompletePhase);
		}
	}
}
