using System.Collections.Generic;

/// <summary>
/// Child scripts that can provide data to the parent message.
/// 
/// This interface describes the necessary methods for a script
/// to set the progress type blob info.
/// </summary>
public interface IUserBlobProgressCallbacks
{
	/// <summary>
	/// Called to get the progress from the scipt to save to the progress blob.
	/// </summary>
	int GetBlobProgressToSave();
	
	/// <summary>
	/// Called to get the progress from the scipt to save to the progress blob.
	/// </summary>
	int GetBlobSubProgressToSave();
	
	/// <summary>
	/// Called to get the progress details dictionary from the scipt to save to the progress blob.
	/// </summary>
	Dictionary<string, object> GetBlobProgressDetailsToSave();
}
