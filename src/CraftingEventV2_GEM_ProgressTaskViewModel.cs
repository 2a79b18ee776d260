/// <summary>
/// Crafting-event progress task view model that adds nothing to its base type.
/// </summary>
public class CraftingEventV2_GEM_ProgressTaskViewModel : EventV2_GEM_ProgressTaskViewModel
{
}
