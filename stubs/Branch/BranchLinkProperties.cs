// Stands in for BranchLinkProperties of the Branch Metrics SDK for Unity.
using System.Collections.Generic;

/// <summary>
/// How a Branch link is made and what it carries: feature, channel, stage and control parameters.
/// </summary>
public class BranchLinkProperties
{
	public string feature;
	public string channel;
	public string stage;
	public Dictionary<string, string> controlParams = new Dictionary<string, string>();
}
