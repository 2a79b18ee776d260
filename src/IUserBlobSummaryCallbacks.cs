using System.Collections.Generic;

/// <summary>
/// Child scripts that can provide data to the summary blob 
/// 
/// This interface describes the necessary method for a script
/// to provide its summary data to the summary blob.
/// </summary>
public interface IUserBlobSummaryCallbacks
{
	/// <summary>
	/// Called to get the summary data from the scipt to save to the summary blob.
	/// </summary>
	Dictionary<string, object> GetBlobSummaryDataToSave();
}
