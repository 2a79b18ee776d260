using System.Collections.Generic;

/// <summary>
/// The interface required by things in the CoopChallenges package.
/// </summary>
public interface ICoopChallenge {
	/// <summary>
	/// Save and restore pair for a challenge's blob data.
	/// </summary>
	BlobSaveDictionary GetBlobDataToSave();
	void RestoreFromBlobData(Dictionary<string, object> savedData);
}
