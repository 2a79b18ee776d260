[Unbindable]
public class CraftingEventV2BuildingViewModel : EventV2BuildingViewModel
{
	public CraftingEventV2BuildingViewModel()
	{
	}

	/// <summary>
	/// Shows the current phase id; once past the last phase, or with no valid current phase, it
	/// falls back to the final phase's id.
	/// </summary>
	[Observe(ObserveFrequency.Second)]
	public string getEventPhaseName
	{
		get
		{
			CraftingEventV2Manager.EventContext craftingEventV2Manager = this._eventContext as CraftingEventV2Manager.EventContext;
			string result;
			if (craftingEventV2Manager == null)
			{
				result = string.Empty;
			}
			else
			{
				if (craftingEventV2Manager.CurrentPhase != null && craftingEventV2Manager.CurrentPhase.data != null)
				{
					result = craftingEventV2Manager.CurrentPhase.phaseId;
				}
				else
				{
					ProtoCraftingEventV2 protoCraftingEventV = craftingEventV2Manager.ProtoEventV2 as ProtoCraftingEventV2;
					if (protoCraftingEventV != null && protoCraftingEventV.phases != null && protoCraftingEventV.phases.Length > 0)
					{
						result = protoCraftingEventV.phases[protoCraftingEventV.phases.Length - 1].phaseId;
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
