/// <summary>
/// Receives the event gem tab that was selected.
/// </summary>
public interface ITabController
{
	void OnTabSelected(ProtoEventV2GemTab selectedTab);
}
