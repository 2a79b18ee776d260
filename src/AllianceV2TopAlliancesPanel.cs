/// <summary>
/// Feeds the streaming scroll panel with top alliances, requested by the current sort type.
/// </summary>
public class AllianceV2TopAlliancesPanel : AllianceV2BrowsePanel
{
    #region Implementation of SVStreamingScrollPanelDataManager.DataProvider

    public override void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
    {
        // Only the sort type goes to the request; offset, limit and callback are passed with the
        // returned result and list to ProcessStreamingPanelResults.
        AllianceManager.GetTopAlliances(CurrentSortType, (result, list) => ProcessStreamingPanelResults(result, list, fetchOffset, fetchLimit, callback));
    }

    #endregion
}
