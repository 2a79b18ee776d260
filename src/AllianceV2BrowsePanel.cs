using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;
using UnityEngine;

/// <summary>
/// A streaming list of alliances to browse, in the chosen order; each cell shows one alliance.
/// Subclasses fetch the alliances.
/// </summary>
public abstract class AllianceV2BrowsePanel : AllianceV2BasePanel, ISVStreamingScrollPanel
{
	/// <summary>
	/// Orders of the alliances.
	/// </summary>
	public enum SortType
	{
		Stars,
		Newest
	}

	public SortType CurrentSortType;

	/// <summary>
	/// Raised when a listed alliance is tapped.
	/// </summary>
	public event System.Action<AllianceInfo> AllianceClicked;

	/// <summary>
	/// Lists the alliances anew each time the panel shows.
	/// </summary>
	protected virtual void OnEnable()
	{
		SVStreamingScrollPanelDataManager dataManager = GetComponent<SVStreamingScrollPanelDataManager>();
		if (dataManager != null)
		{
			dataManager.Reset(true);
		}
	}

	public abstract void PerformFetch(int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback);

	public void PopulateCell(GameObject cell, object data)
	{
		AllianceV2AllianceCard card = cell.GetComponent<AllianceV2AllianceCard>();
		if (card != null)
		{
			card.Setup(data as AllianceInfo, OnCardClicked);
		}
	}

	private void OnCardClicked(AllianceV2AllianceCard card)
	{
		if (AllianceClicked != null && card != null)
		{
			AllianceClicked(card.AllianceInfo);
		}
	}

	/// <summary>
	/// Hands the page asked for (fetchLimit alliances from fetchOffset) to the list; nothing after
	/// a fatal error.
	/// </summary>
	protected void ProcessStreamingPanelResults(GuildsV2.CallbackArgs result, List<AllianceInfo> alliances, int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		if (this == null || (Manager != null && Manager.HandleFatalError(result)))
		{
			return;
		}
		List<object> page = new List<object>();
		for (int i = fetchOffset; alliances != null && i < alliances.Count && i < fetchOffset + fetchLimit; i++)
		{
			page.Add(alliances[i]);
		}
		callback(fetchOffset, fetchLimit, page);
	}
}
