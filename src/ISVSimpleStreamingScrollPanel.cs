using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interface for the data source of a simple streaming scroll panel.
/// Differs from ISVStreamingScrollPanel in that only the list type must be managed,
/// not an offset into a streaming list.
/// </summary>
public interface ISVSimpleStreamingScrollPanel
{
	void PopulateCell(GameObject cell, object data);
	/// <summary>
	/// The callback delivers the whole list at once, with no offset.
	/// </summary>
	void PerformFetch(System.Action<List<object>> callback);
	/// <summary>
	/// Returns each item's cell size, so cells may differ.
	/// </summary>
	float CellDim(object data);
}
