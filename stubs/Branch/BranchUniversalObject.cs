// Stands in for BranchUniversalObject of the Branch Metrics SDK for Unity.
using System.Collections.Generic;

/// <summary>
/// The content a Branch link points at: identifier, title, description, image and metadata.
/// </summary>
public class BranchUniversalObject
{
	public string canonicalIdentifier;
	public string title;
	public string contentDescription;
	public string imageUrl;
	public Dictionary<string, string> metadata = new Dictionary<string, string>();
}
