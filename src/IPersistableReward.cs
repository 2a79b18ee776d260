using System.Collections.Generic;

/// <summary>
/// Implements awards that persist their values safely in our blob
/// </summary>
public interface IPersistableReward : IReward {

	/// <summary>
	/// Gets the blob data to save.
	/// </summary>
	BlobSaveDictionary GetBlobDataToSave ();

	/// <summary>
	/// Restores from blob data.
	/// </summary>
	void RestoreFromBlobData (Dictionary<string, object> membersAndValues);
}
