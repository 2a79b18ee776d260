using System.Collections.Generic;

/// <summary>
/// Child scripts that can be designed to implement this interface or related ones
/// with these methods to do additional things with a cloud blob compared to 
/// having a simple data mapping.
/// 
/// This interface describes the base calls that can't alter how the 
/// blob loading process works.
/// </summary>
public interface IUserBlobCallbacksSimple
{
	/// <summary>
	/// Called to get the data from the scipt to save to the blob.
	/// </summary>
	BlobSaveDictionary GetBlobDataToSave();

	/// <summary>
	/// Called on a blob load.
	/// </summary>
	void RestoreFromBlobData(Dictionary<string, object> membersAndValues);
}
