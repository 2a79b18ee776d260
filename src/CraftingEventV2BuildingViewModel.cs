/// <summary>
/// Supplies a crafting event building view with a phase name observed at Second frequency. It shows
/// the current phase's id while that phase has data. Otherwise it falls back to the last proto
/// phase's id, for example once PhaseIndex runs past the end. It gives an empty string when there
/// is no crafting context or no phases.
/// </summary>
[Unbindable]
public class CraftingEventV2BuildingViewModel : EventV2BuildingViewModel
{
	public CraftingEventV2BuildingViewModel()
	{
	}

	[Observe(ObserveFrequency.Second)]
	public string getEventPhaseName
	{
		get
		{
			CraftingEventV2Manager.EventContext craftingContext = this._eventContext as CraftingEventV2Manager.EventContext;
			string result;
			if (craftingContext == null)
			{
				result = string.Empty;
			}
			else
			{
				if (craftingContext.CurrentPhase != null && craftingContext.CurrentPhase.data != null)
				{
					result = craftingContext.CurrentPhase.phaseId;
				}
				else
				{
					ProtoCraftingEventV2 protoCraftingEvent = craftingContext.ProtoEventV2 as ProtoCraftingEventV2;
					if (protoCraftingEvent != null && protoCraftingEvent.phases != null && protoCraftingEvent.phases.Length > 0)
					{
						result = protoCraftingEvent.phases[protoCraftingEvent.phases.Length - 1].phaseId;
					}
					else
					{
						result = string.Empty;
					}
				}
			}
			return result;
		}
	}
}
