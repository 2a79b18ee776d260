using System;

/// <summary>
/// Local storage plugin API
/// </summary>
public interface ISVLocalBlobStorage
{
	/// <summary>
	/// Determines whether this instance is a fresh install, restored from a remote backup, or with a valid local backup.
	/// </summary>
	bool IsNew();
	
	/// <summary>
	/// Determines whether this instance is valid.
	/// </summary>
	bool IsValid();
	
	/// <summary>
	/// Restore the last known local blob from storage.
	/// </summary>
	bool Restore();
	
	/// <summary>
	/// Delete the last known local blob from storage.
	/// </summary>
	void DeleteBlobFromLocalStorage();
	
	/// <summary>
	/// A callback with two string arguments, fired when a local backup is restored.
	/// </summary>
	Action<string, string> OnLocalBackupRestored
	{
		get;
		set;
	}

	/// <summary>
	/// The compressed byte form, held beside the plain Contents string.
	/// </summary>
	byte[] CompressedContents
	{
		get;
		set;
	}

	string Contents
	{
		get;
		set;
	}
}
