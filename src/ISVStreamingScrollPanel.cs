using UnityEngine;

/// <summary>
/// Interface for the data source of a streaming scroll panel.
/// </summary>
public interface ISVStreamingScrollPanel
{
	void PopulateCell(GameObject cell, object data);
	/// <summary>
	/// Fetches one page: fetchLimit items starting at fetchOffset.
	/// </summary>
	void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback);
}
