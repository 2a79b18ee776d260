using System.Collections.Generic;

/// <summary>
/// Abstraction of the flow of viewing rewarded ads. The main entrypoint for the settings are 
/// set up and track the number of successful views.  Settings are passed in from the MCP.
/// </summary>
public interface IAdsViewer {
	/// <summary>
	/// Counts up the number of views available to the player.  They are determined by:
	///  - Number of MCP configured views allowed.
	///  - Remaining number of views of any end of day video.
	///  - Later, the number of watch to earn ads available 
	/// </summary>
	int GetViewsAvailable();

	/// <summary>
	/// Determines if there are videos available to the player
	/// </summary>
	bool HasViews();

	/// <summary>
	/// Returns the ProtoQuest tied to this viewer.
	/// </summary>
	ProtoQuest GetQuest();

	/// <summary>
	/// Stat tracking made into a function for reusuability
	/// </summary>
	void IncrementViews();

	/// <summary>
	/// This is the save half of the pair with RestoreFromBlobData below.
	/// </summary>
	BlobSaveDictionary GetBlobDataToSave();

	/// <summary>
	/// membersAndValues is the dictionary of saved members to restore this viewer from.
	/// </summary>
	void RestoreFromBlobData( Dictionary<string, object> membersAndValues );

	/// <summary>
	/// For Watch to Earn, this value represents the reward type
	/// for the specified platform. It lives on the ads viewer so we can query it
	/// form the ad platform.
	/// </summary>
	/// <returns>The reward type for specified platform</returns>
	string GetW2EReward( string platform );

	/// <summary>
	/// Gets the reward amount for Watch to Earn for the specified platform.
	/// The Buff implements this because it has the rewards already, and the Ads viewer
	/// takes care of stat tracking.
	/// </summary>
	int GetW2ERewardAmount( string platform );
}
