/// <summary>
/// Message-of-the-day view model bound to a crafting event context; it adds nothing to its generic
/// base.
/// </summary>
public class CraftingEventV2_BonusQuest_MOTD_ViewModel : EventV2_MOTDViewModel<CraftingEventV2Manager.EventContext>
{
}
