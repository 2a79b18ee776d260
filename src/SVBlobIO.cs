/*
 * Stores a save blob as a zlib-compressed file under the app's persistent data path, with rotating
 * A/B backup copies beside it and, when enabled and permitted, a second A/B pair in a folder
 * outside that path. A write compresses Contents, folds the zlib header into one byte, splices a
 * fixed marker into the bytes, writes a temp file, then promotes it to the main file and copies it
 * into a backup slot. A read reverses these steps. A missing or empty main file is recovered from
 * the temp file, then the local pair, then the Android pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using UnityEngine;
using Wellezo.Dravalin;
using Wellezo.Core.AndroidPermissions;
using Wellezo.Core.AndroidPermissions.Data;
using Legacy.Wellezo.Dravalin;


/// <summary>
/// The public read, write and delete paths all return early once SVGameManager.CorruptBlobDetected
/// is set, so the files stay as they are after a corruption is flagged.
/// </summary>
public class SVBlobIO : ISVLocalBlobStorageImmediate, ISVLocalBlobStorageCoroutine, ISVLocalBlobStorage
{
	private const string kLogGroup = "SVBlobIO";

	/// <summary>
	/// Suffixes for the two local backup slots; the Android pair uses only the B suffix, because
	/// its A file is the bare name.
	/// </summary>
	protected const string FILE_A_NAME_EXT = "_A";
	protected const string FILE_B_NAME_EXT = "_B";

	/// <summary>
	/// PlayerPrefs key holding the persisted request count, so the storage prompt is limited across
	/// launches, not just within one run.
	/// </summary>
	private const string kStoragePermissionPrefKey = "STORAGE_PERMISSION_REQUEST_TIMES";

	readonly string fileName;
	// Returns a value that specifies whether or not the primary save state and the backup files are to be saved.
	bool isBackedUp;
	// Returns a value that specifies whether or not the error dialog is opened due to failure in blob file save.
	static bool errorDialogOpen;

	/// <summary>
	/// Set by CheckAndroidPermissions, possibly later from the permission callback;
	/// WriteCompressedContents writes the Android pair only while this is true.
	/// </summary>
	bool ioPermissionGranted;

	// How many times the storage permission has been asked; -1 until read from the player prefs.
	static int permissionAsked = -1;

	/// <summary>
	/// When true, every copying write also backs up to the Android pair, or asks for permission
	/// instead when it is not yet granted.
	/// </summary>
	public bool enableAndroidBackup = false;

	/// <summary>
	/// Invoked with the player id and the chosen source path after a backup file is copied over the
	/// main file.
	/// </summary>
	public Action<string, string> OnLocalBackupRestored { get; set; }

	public SVBlobIO(string fileName = "UserBlob", bool isBackedUp = true)
	{
		this.fileName = fileName;

		// Resolved at construction, so the Android backup folder is computed even if Android
		// backup stays disabled.
		androidBackupFilename = Path.Combine(GetAndroidBackupPath(), this.fileName);

		this.isBackedUp = isBackedUp;
	}

	string _filePath;

	// Returns a value that specifies whether or the primary save state file is corrupted.
	public bool DecompresionException;

	string FilePath
	{
		get
		{
			if (_filePath == null)
			{
				_filePath = Path.Combine(Application.persistentDataPath, fileName);
			}

			return _filePath;
		}
	}

	protected void Log(string message)
	{
	}

	protected void LogWarning(string message)
	{
	}

	/// <summary>
	/// Log and LogWarning have empty bodies, so only messages sent here reach SVDebugLog, including
	/// success notices such as a completed restore.
	/// </summary>
	protected void LogError(string message, string type, string data = null)
	{
		SVDebugLog.SplunkLog(message,type,data);
	}

	string BackupFilePathA
	{
		get { return FilePath + FILE_A_NAME_EXT; }
	}

	string BackupFilePathB
	{
		get { return FilePath + FILE_B_NAME_EXT; }
	}

	#region Android Resources
	// The root path of the Android backup files.
	string androidBackupPath;
	// The file name of the backup file.
	readonly string androidBackupFilename;

	string GetAndroidBackupPath()
	{
		if (string.IsNullOrEmpty(androidBackupPath))
		{
			// Goes two directory levels above persistentDataPath and appends the bundle id plus
			// ".backup", which places the Android pair outside the app's own data folder.
			androidBackupPath = Path.Combine(Application.persistentDataPath, "..");
			androidBackupPath = Path.Combine(androidBackupPath, "..");
			androidBackupPath = Path.Combine(androidBackupPath, WellezoConstants.BundleId + ".backup");
		}

		return androidBackupPath;
	}

	// Returns the path of the first Android backup file.
	string AndroidBackupFilePathA
	{
		// The bare file name in the Android backup folder, with no _A suffix, unlike the local
		// pair.
		get { return androidBackupFilename; }
	}
	
	// Returns the path of the second Android backup file.
	string AndroidBackupFilePathB
	{
		get { return androidBackupFilename + SVBlobIO.FILE_B_NAME_EXT; }
	}

	// Checks the storage permission and asks for it once if it has not been granted.
	public void CheckAndroidPermissions(Action<bool> callback = null)
	{
		// Get how many times the permission has been asked.
		if (permissionAsked == -1)
		{
			// Loaded once per process into the static counter; later calls in the same run reuse
			// and update it.
			permissionAsked = PlayerPrefs.HasKey(kStoragePermissionPrefKey) ? PlayerPrefs.GetInt(kStoragePermissionPrefKey) : 0;
		}

		IAndroidPermissions androidController = AndroidPermissionsHelper.Controller;
		if (androidController == null)
		{
			AndroidPermissionsHelper.Initialize();
			androidController = AndroidPermissionsHelper.Controller;
		}

		var permissionArray = new[]{PermissionTypes.PermissionStorage};
		bool isOk = androidController.CheckPermission(PermissionTypes.PermissionStorage);

		if (isOk == false)
		{
			// The count starts at 0, so the rationale dialog and request happen at most once over
			// all launches; after that a missing permission is just reported as false.
			if (permissionAsked < 1)
			{
				permissionAsked += 1;
				PlayerPrefs.SetInt(kStoragePermissionPrefKey, permissionAsked);
				PlayerPrefs.Save();

				// Both dialog buttons run this, so dismissing the rationale still issues the
				// system request.
				Action onComplete = () =>
				{
					androidController.RequestPermissions(permissionArray, permissionsResult =>
                    {
                        if (AndroidPermissionsHelper.ValidatePermissions(permissionsResult))
                        {
                            Log("SVBlobIO WRITE_EXTERNAL_STORAGE is granted!");
                            // Arrives asynchronously; a write that runs before this is set calls
                            // CheckAndroidPermissions again instead of writing the Android pair.
                            ioPermissionGranted = true;
                        }
                        else
                        {
                            LogError("SVBlobIO WRITE_EXTERNAL_STORAGE is NOT granted!","Android Permission");
                            ioPermissionGranted = false;
                        }            
                    }   
                    );
				};

				SVGenericDialog.OpenLocalized("Android_Storage_Rationale_Title", "Android_Storage_Rationale_Body", "Android_Storage_Rationale_Button", onComplete, onComplete);
			}
		}
		else
		{
			Log("SVBlobIO WRITE_EXTERNAL_STORAGE has already been granted!");
			ioPermissionGranted = true;
		}

		// The callback gets the flag as it stands now; on a first request that is still the
		// earlier value, because the request result arrives later.
		if (callback != null)
		{
			callback(ioPermissionGranted);
		}
	}
	#endregion

	#region CompressedIO

	public void DeleteBlobFromLocalStorage()
	{
		if (SVGameManager.CorruptBlobDetected)
		{
			return;
		}

		// Delete the primary save state file.
		if (File.Exists(FilePath))
		{
			File.Delete(FilePath);
		}

		// Delete the first backup file.
		if (File.Exists(BackupFilePathA))
		{
			File.Delete(BackupFilePathA);
		}

		// Delete the second backup file.
		if (File.Exists(BackupFilePathB))
		{
			File.Delete(BackupFilePathB);
		}

		// Delete the first Android backup file.
		if (File.Exists(AndroidBackupFilePathA))
		{
			File.Delete(AndroidBackupFilePathA);
		}

		// Delete the second Android backup file.
		if (File.Exists(AndroidBackupFilePathB))
		{
			File.Delete(AndroidBackupFilePathB);
		}
	}
	#endregion

	/// <summary>
	/// Copies the temp file over the main file only when the temp is non-empty, then deletes the
	/// temp. If the copy fails, the temp stays on disk, and Restore looks there first.
	/// </summary>
	protected bool SaveMainFromTemp(string tempFullPath, string actualFullPath)
	{
		DateTime tempFileTimestamp = new DateTime();
		bool validTempFile = IsValidWithTime(tempFullPath, out tempFileTimestamp);

		if (validTempFile == false)
		{
			LogError("SaveMainFromTemp: Player blob file is bad. Will not backup. source:" + tempFullPath, "UserBlob_Copy_Failed");
			return false;
		}

		// Copy temp file to main file.
		try
		{
			File.Copy(tempFullPath, actualFullPath, true);
		}
		catch (Exception e)
		{
			LogError("SaveMainFromTemp: Error copying temp blob to main blob. source:" + tempFullPath + ", destination:" + actualFullPath, "UserBlob_Copy_Failed", e.ToStringInvariant());
			return false;
		}

		// Delete temp file.
		try
		{
			File.Delete(tempFullPath);
		}
		catch (Exception e)
		{
			LogWarning("SaveMainFromTemp: Error removing temp blob. " + e.Message);
		}

		return true;
	}

	/// <summary>
	/// Alternates between two slots: an invalid (missing or empty) A is overwritten first, then an
	/// invalid B, otherwise the slot with the older write time. Example: A written at 10:00 and B
	/// at 11:00 means A is replaced, so the slots hold the two most recent saves. Returns true
	/// without copying when backups are off.
	/// </summary>
	protected bool SaveBackup(string sourceFullPath, string destinationAFullPath, string destinationBFullPath)
	{
		// Return true if backup is set to false.
		if (isBackedUp == false)
		{
			return true;
		}

		// Invalid paths get DateTime.MaxValue from IsValidWithTime, but the validity checks settle
		// those cases before any time comparison.
		DateTime aDateTime, bDateTime;
		bool validA = IsValidWithTime(destinationAFullPath, out aDateTime);
		bool validB = IsValidWithTime(destinationBFullPath, out bDateTime);

		string overwritePath = null;
		if (validA == false)
		{
			overwritePath = destinationAFullPath;
		}
		else if (validB == false)
		{
			overwritePath = destinationBFullPath;
		}
		else if (aDateTime < bDateTime)
		{
			overwritePath = destinationAFullPath;
		}
		else
		{
			overwritePath = destinationBFullPath;
		}

		if (overwritePath != null)
		{
			try
			{
				// Create an empty directory if blob backup path does not exist.
				var dir = Path.GetDirectoryName(overwritePath);
				// Needed for the Android pair, whose folder above the data path may not exist yet.
				if (Directory.Exists(dir) == false)
				{
					Directory.CreateDirectory(dir);
				}

                // Copy the source blob to the destination blob.
				File.Copy(sourceFullPath, overwritePath, true);
				return true;
			}
			catch (Exception e)
			{
				LogError("SaveBackup: Error copying backup blob. source:" + sourceFullPath + ", destination:" + overwritePath, "UserBlob_Backup_Failed", e.ToStringInvariant());
			}
		}
		else
		{
			LogError("SaveBackup: Unable to choose backup path. A:" + destinationAFullPath + ", B:" + destinationBFullPath, "UserBlob_Backup_Failed");
		}

		return false;
	}

	#region Files

	/// <summary>
	/// True only when neither the main file nor, with backups on, either local backup exists. The
	/// Android pair and the temp file are not checked, so a device holding only those reports new,
	/// and reads return null without restoring.
	/// </summary>
	public bool IsNew()
	{
		if (File.Exists(FilePath))
		{
			return false;
		}

		// Returns whether or not the primary save state and the backup files are to be saved.
		if (isBackedUp == true)
		{
			if (File.Exists(BackupFilePathA) || File.Exists(BackupFilePathB))
			{
				return false;
			}
		}

		return true;
	}

	public bool IsValid()
	{
		return IsValid(FilePath);
	}

	/// <summary>
	/// Valid here means only present and non-empty; GetBlobFileXP is what actually parses the
	/// content.
	/// </summary>
	public bool IsValid(string fullPath)
	{
		if (File.Exists(fullPath) == false)
		{
			return false;
		}

		System.IO.FileInfo info = new System.IO.FileInfo(fullPath);

		if (info.Length < 1)
		{
			return false;
		}

		return true;
	}

	protected bool IsValidWithTime(string fullPath, out DateTime lastWriteTime)
	{
		lastWriteTime = DateTime.MaxValue;

		if (IsValid(fullPath) == false)
		{
			return false;
		}

		lastWriteTime = File.GetLastWriteTime(fullPath);

		return true;
	}
	#endregion

	#region Backup-using-XP

	/// <summary>
	/// Decodes the file through the same path as a normal load (unmark, unfold, decompress) and
	/// parses the JSON; any exception is logged and yields null.
	/// </summary>
	protected Dictionary<string, object> GetBlobFileAsJson(string fullPath)
	{
		try
		{
			byte[] compressedContents = ReadBlobFromLocalStorageImmediate(fullPath);
			string contents = Decompress(compressedContents);
			if (contents != null)
			{
				return (Dictionary<string, object>)Legacy.Wellezo.Dravalin.ZMiniJSON.Json.Deserialize(contents);
			}
		}
		catch (Exception e)
		{
			LogError("GetBlobFileAsJson: Error deserializing JSON. source:" + fullPath, "UserBlob_JSON_Failed", e.ToStringInvariant());
		}

		return null;
	}

	/// <summary>
	/// Returns the stored bytes with the on-disk changes undone, or null when corruption is
	/// flagged, the blob is new, or the file is still invalid after an optional Restore. IsNew
	/// always checks the main and local backup paths, even when fullPath names another file.
	/// </summary>
	public byte[] ReadBlobFromLocalStorageImmediate(string fullPath, bool shouldRestore = false)
	{
		if (SVGameManager.CorruptBlobDetected)
		{
			return null;
		}

		if (IsNew())
		{
			return null;
		}

		if (IsValid(fullPath) == false)
		{
			if (shouldRestore)
			{
				Restore();
			}

			if (IsValid(fullPath) == false)
			{
				return null;
			}
		}

		// Read the primary save state or any backup blob file.
		var fileinfo = new FileInfo(fullPath);
		// One extra leading byte: the file was written without byte 0 of the in-memory buffer, so
		// reading into offset 1 rebuilds the exact length Mangle produced and keeps the marker
		// position identical.
		var content = new byte[fileinfo.Length + 1];
		using (var fs = fileinfo.OpenRead())
		{
			int i = 1;
			int count = (int)fileinfo.Length;

			while (count > 0)
			{
				int n = fs.Read(content, i, count);

				if (n == 0)
				{
					// A zero-byte read before the expected length means the file ended early; the
					// exception propagates to the caller.
					throw new Exception("File I/O failed.");
				}

				i += n;
				count -= n;
			}
		}

		// The marker depends only on the file name: one for the player's blob, another for friend
		// blobs, and none for any other name, in which case Unmangle returns the data unchanged.
		byte[] magic = fileName == "UserBlob" ? CheckSum1 : fileName.StartsWith("FriendBlob") ? CheckSum2 : null;
		content = Unmangle(content, magic, false);
		// Rebuilds both zlib header bytes from the folded byte stored at index 1. Example: a
		// folded 0x47 unfolds to 0x78 0x9C.
		byte[] unfold = Unfold(content[1]);
		content[0] = unfold[0];
		content[1] = unfold[1];

		return content;
	}

	static bool triedLoadingTempBlob;

	/// <summary>
	/// Tries the leftover temp file first, at most once per process because the static flag is
	/// shared by every instance. It then tries the local A/B pair, then the Android pair, and
	/// returns true on the first successful copy.
	/// </summary>
	public bool Restore()
	{
		//restore temp blob
		string tempBlobPath = FilePath + "_temp";
		try
		{
			if (triedLoadingTempBlob == false && File.Exists(tempBlobPath))
			{
				File.Copy(tempBlobPath, FilePath, true);
				triedLoadingTempBlob = true;
				return true;
			}
		}
		catch (Exception e)
		{
			LogError("Restore: Error copying temp blob to main blob. source:" + tempBlobPath + ", destination:" + FilePath, "UserBlob_Copy_Failed", e.ToStringInvariant());
		}

		if (RestoreBackupBlobFromFilePair(BackupFilePathA, BackupFilePathB, FilePath))
		{
			return true;
		}
		else if (RestoreBackupBlobFromFilePair(AndroidBackupFilePathA, AndroidBackupFilePathB, FilePath))
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// Restores the copy with the higher xp; on equal xp the newer write time wins, and exact ties
	/// go to B. A file counts only if it is non-empty and its JSON yields an xp. Example: A with xp
	/// 500 written yesterday and B with xp 480 written today restores A.
	/// </summary>
	public bool RestoreBackupBlobFromFilePair(string sourceFullPathA, string sourceFullPathB, string destinationFullPath)
	{
		// Return true if backup is set to false.
		if (isBackedUp == false)
		{
			return true;
		}

		DateTime aFileTimestamp, bFileTimestamp;
		long aBlobXP = GetBlobFileXP(sourceFullPathA);
		long bBlobXP = GetBlobFileXP(sourceFullPathB);
		bool isValidA = IsValidWithTime(sourceFullPathA, out aFileTimestamp) && aBlobXP >= 0;
		bool isValidB = IsValidWithTime(sourceFullPathB, out bFileTimestamp) && bBlobXP >= 0;
		string restorePath = null;

		if (isValidA && isValidB)
		{
			if (aBlobXP > bBlobXP)
			{
				restorePath = sourceFullPathA;
			}
			else if (bBlobXP > aBlobXP)
			{
				restorePath = sourceFullPathB;
			}
			else if (aFileTimestamp > bFileTimestamp)
			{
				restorePath = sourceFullPathA;
			}
			else
			{
				restorePath = sourceFullPathB;
			}
		}
		else if (isValidA)
		{
			restorePath = sourceFullPathA;
		}
		else if (isValidB)
		{
			restorePath = sourceFullPathB;
		}

		if (restorePath != null)
		{
			try
			{
                // Copy back up blob to the destination blob.
				File.Copy(restorePath, destinationFullPath, true);

				if (OnLocalBackupRestored != null)
				{
					OnLocalBackupRestored(SVGameManager.PlayerID.ToStringInvariant(), restorePath);
				}

				// Sent through LogError so that successful restores also reach the remote log
				// under their own type.
				LogError("RestoreBackupBlobFromFilePair: Copies backup " + restorePath + " user blob to " + destinationFullPath, "UserBlob_Restore_Success");
				return true;
			}
			catch (Exception e)
			{
				LogError("RestoreBackupBlobFromFilePair: Failed to copy backup " + restorePath + " user blob to " + destinationFullPath, "UserBlob_Restore_Failed", e.ToStringInvariant());
			}
		}
		else
		{
			LogError("RestoreBackupBlobFromFilePair: No valid backup files at " + sourceFullPathA + " OR " + sourceFullPathB, "UserBlob_Restore_Failed");
		}

		return false;
	}

	/// <summary>
	/// Returns -1 for a missing file, unreadable or unparsable contents, or JSON without
	/// MetaData.Details.xp; otherwise returns the xp, which restore uses to rank copies.
	/// </summary>
	protected long GetBlobFileXP(string fullPath)
	{
		if (File.Exists(fullPath) == false)
		{
			return -1;
		}

		Dictionary<string, object> json = GetBlobFileAsJson(fullPath);

		//dictionary_key = MetaData
		object metadataAsObject = null;
		if (json == null || json.TryGetValue("MetaData", out metadataAsObject) == false)
		{
			return -1;
		}

		Dictionary<string, object> metadata = metadataAsObject as Dictionary<string, object>;

		//dictionary_key = Details (must use a temp var)
		object metadataDetailsAsObject = null;
		if (metadata == null || metadata.TryGetValue("Details", out metadataDetailsAsObject) == false)
		{
			return -1;
		}

		Dictionary<string, object> metadataDetails = metadataDetailsAsObject as Dictionary<string, object>;
		object cashAsObject = 0;
		if (metadataDetails == null || metadataDetails.TryGetValue("xp", out cashAsObject) == false || cashAsObject == null)
		{
			return -1;
		}

		// An unboxing cast succeeds only if the parser stored the number as a boxed long.
		return (long)cashAsObject;
	}

	/// <summary>
	/// Deletes each file whose xp cannot be read; the backup files and the Android pair are checked
	/// only when backups are on.
	/// </summary>
	public void RemoveCorruptFiles()
	{
		RemoveFileIfCorrupt(FilePath);
		if (isBackedUp)
		{
			RemoveFileIfCorrupt(BackupFilePathA);
			RemoveFileIfCorrupt(BackupFilePathB);
			RemoveFileIfCorrupt(AndroidBackupFilePathA);
			RemoveFileIfCorrupt(AndroidBackupFilePathB);
		}
	}

	protected void RemoveFileIfCorrupt(string fullPath)
	{
		if (SVGameManager.CorruptBlobDetected)
		{
			return;
		}

		if (GetBlobFileXP(fullPath) < 0)
		{
			// File.Delete does not throw for a missing file, so the -1 returned for a missing path
			// causes no error here.
			File.Delete(fullPath);
		}
	}
	#endregion

	#region CompressedIO
	//READ-COMPRESSED-CONTENTS
	public byte[] CompressedContents
	{
		get;
		set;
	}

	public string Contents
	{
		get;
		set;
	}

	/// <summary>
	/// Bit layout: the high nibble of byte 0 goes to the low nibble, and bits 7..5 of byte 1 go to
	/// bits 6..4. Example: 0x78 0x9C folds to 0x07 | 0x40 = 0x47.
	/// </summary>
	static public byte Fold(byte[] normal)
	{
		// similar to PNG chunk type field, we turn off the
		// bit indicating the 4th byte is part of the header
		// and unique (RFC1950). We move the high bits of the
		// windows byte in to the flags byte. Flags high bits
		// are identically 1 1 (deflate) and that is preserved.
		byte folded = (byte)((normal[0] >> 4) | ((normal[1] >> 1) & 0xF0));
		return folded;
	}

	/// <summary>
	/// Assumes the deflate method (low nibble 8) and sets the check bits so that byte0*256+byte1 is
	/// a multiple of 31, as RFC 1950 requires. Example: 0x47 gives a=0x78 and b=0x80; 30848 mod 31
	/// is 3, so 28 is ORed in and b becomes 0x9C.
	/// </summary>
	static public byte[] Unfold(byte folded)
	{
		// similar to PNG chunk type field, we turn on the
		// bit indicating the 4th byte is part of the header
		// and unique (RFC1950). We move the high bits of the
		// flags byte in to the windows byte. 
		byte a = (byte)(((folded & 0x0F) << 4) + 8);
		byte b = (byte)((folded & 0x70) << 1);
		uint c = (uint)(a * 256 + b) % 31;
		if (c != 0)
			b |= (byte)(31 - c);
		return new byte[] { a, b };
	}

	static byte[] CheckSum1
	{
		get
		{
			byte[] CHECKSUM1 = System.Text.Encoding.UTF8.GetBytes("CHECKSUM1_PLACEHOLDER");
			return CHECKSUM1;
		}
	}

	static byte[] CheckSum2
	{
		get
		{
			byte[] CHECKSUM2 = System.Text.Encoding.UTF8.GetBytes("CHECKSUM2_PLACEHOLDER");
			return CHECKSUM2;
		}
	}

	/// <summary>
	/// Builds a new array with the marker spliced in at two thirds of the result's length, capped
	/// so the marker ends at or before the end. Example: 10 data bytes and a 4-byte marker give 14
	/// bytes, with the marker at 9..12 and data[9] after it.
	/// </summary>
	static byte[] Mangle(byte[] data, byte[] magic)
	{
		if (magic == null || magic.Length <= 0)
		{
			return data;
		}
		byte[] _magic = magic;
		byte[] mangled = new byte[data.Length + _magic.Length];
		// place the magic value up to 33% down the data.
		int cut = Mathf.Min((mangled.Length * 2) / 3, mangled.Length - _magic.Length);
		Buffer.BlockCopy(data, 0, mangled, 0, cut);
		Buffer.BlockCopy(_magic, 0, mangled, cut, _magic.Length);
		Buffer.BlockCopy(data, cut, mangled, cut + _magic.Length, data.Length - cut);
		return mangled;
	}

	/// <summary>
	/// Computes the same cut from the marked length, so it finds the marker where Mangle put it.
	/// Unless direct is set, a mismatch there returns the data unchanged, so unmarked files still
	/// load; input shorter than the marker also passes through.
	/// </summary>
	static byte[] Unmangle(byte[] data, byte[] magic, bool direct)
	{
		if (magic == null || magic.Length <= 0)
		{
			return data;
		}
		byte[] _magic = magic;

		int cut = Mathf.Min((data.Length * 2) / 3, data.Length - _magic.Length);
		if (cut < 0)
		{
			return data;
		}

		if (!direct)
		{
			for (int i = 0; i < _magic.Length; ++i)
			{
				if (data[cut + i] != _magic[i])
				{
					return data;
				}
			}
		}
		byte[] unmangled = new byte[data.Length - _magic.Length];

		Buffer.BlockCopy(data, 0, unmangled, 0, cut);
		Buffer.BlockCopy(data, cut + _magic.Length, unmangled, cut, data.Length - cut - _magic.Length);
		return unmangled;
	}

	//READ-COMPRESSED-CONTENTS
	public IEnumerable<object> ReadContentsFromLocalStorageCoroutine(bool decompress)
	{
		Contents = null;
		CompressedContents = null;

		if (SVGameManager.CorruptBlobDetected)
		{
			yield break;
		}
		int tryCount = 2;
		// every time we get a 'truncated' stream, an error is emitted for the user.
		// it is actually the decompression that is doomed to failed. We used to try
		// multiple times to read, but we only have two copies. if the main read fails,
		// we then try to read from the backup (restore). After reading from the backup
		// if any failure, we should just stop reading completely.
		for (; tryCount > 1; --tryCount)
		{
			// Read compressed contents.
			try
			{
				CompressedContents = ReadBlobFromLocalStorageImmediate(FilePath, true);
			}
			catch (System.Exception e)
			{
				LogError("ReadContentsFromLocalStorageCoroutine: Error reading blob. source:" + FilePath, "UserBlob_Read_Failed", e.ToStringInvariant());
				DecompresionException = true;
				break;
			}

			// Without decompress, only CompressedContents is filled.
			if (decompress && CompressedContents != null)
			{
				// Decompress compressed contents.
				SVZipCoroutine zipCoroutine = new SVZipCoroutine(CompressedContents, CompressionMode.Decompress, 5);

				foreach (var unused in zipCoroutine.Convert())
				{
					yield return unused;
				}

				if (zipCoroutine.Exception != null)
				{
					DecompresionException = true;
				}
				else if (zipCoroutine.Output != null)
				{
					Contents = System.Text.Encoding.UTF8.GetString(zipCoroutine.Output, 0, zipCoroutine.Output.Length);
					tryCount = 0;
				}
			}
		}
	}

	/// <summary>
	/// Performs the same read as the coroutine in one call; an exception thrown by the read is not
	/// caught here.
	/// </summary>
	public void ReadContentsFromLocalStorageImmediate(bool decompress)
	{
		Contents = null;
		CompressedContents = null;

		if (SVGameManager.CorruptBlobDetected)
		{
			return;
		}

		// Read compressed contents.
		CompressedContents = ReadBlobFromLocalStorageImmediate(FilePath, true);

		// Decompress compressed contents.
		if (CompressedContents != null && decompress)
		{
			Contents = Decompress(CompressedContents);
		}
	}

	public string Decompress(byte[] compressedContents)
	{
		if (compressedContents == null)
		{
			return null;
		}

		byte[] uncompressed = SVZip.ConvertBytesZlib(compressedContents, CompressionMode.Decompress);
		if (uncompressed != null)
		{
			return System.Text.Encoding.UTF8.GetString(uncompressed, 0, uncompressed.Length);
		}

		return null;
	}
	#endregion

	//WRITE-COMPRESSED-CONTENTS
	public IEnumerable<object> WriteContentsToLocalStorageCoroutine(bool doCopy = true)
	{
		if (SVGameManager.CorruptBlobDetected)
		{
			yield break;
		}

		// Compress and save uncompressed contents to compressed contents.
		if (CompressedContents == null)
		{
			SVZipCoroutine zipCoroutine = new SVZipCoroutine(System.Text.Encoding.UTF8.GetBytes(Contents), CompressionMode.Compress, 5);

			foreach (var unused in zipCoroutine.Convert())
			{
				yield return unused;
			}

			if (zipCoroutine.Output == null)
			{
				yield break;
			}

			CompressedContents = zipCoroutine.Output;
		}

		// Write compressed contents.
		WriteCompressedContents(doCopy);
	}

	/// <summary>
	/// The synchronous version of the write coroutine; it always promotes the temp file and copies
	/// backups.
	/// </summary>
	public void WriteContentsToLocalStorageImmediate()
	{
		if (SVGameManager.CorruptBlobDetected)
		{
			return;
		}

		// Compress and save uncompressed contents to compressed contents.
		if (CompressedContents == null)
		{
			byte[] compress = SVZip.ConvertBytesZlib(System.Text.Encoding.UTF8.GetBytes(Contents), CompressionMode.Compress);
			if (compress == null)
			{
				return;
			}

			CompressedContents = compress;
		}

		WriteCompressedContents(true);
	}

	// Writes the compressed contents to a temp file and copies it to the main and backup files.
	void WriteCompressedContents(bool doCopy)
	{
		if (SVGameManager.CorruptBlobDetected)
		{
			return;
		}

		// Static, so one open error dialog blocks writes from every instance until it is closed.
		if (errorDialogOpen)
		{
			LogWarning("WriteCompressedContents: Error dialog is still open.  Bailing out.");
			return;
		}

		// Fold the first two bytes of the compressed contents.
		byte savedBackint = CompressedContents[0];
		byte savedMeow = CompressedContents[1];
		CompressedContents[1] = Fold(CompressedContents);
		byte[] magic = fileName == "UserBlob" ? CheckSum1 : (fileName.StartsWith("FriendBlob") ? CheckSum2 : null);
		// The file write below runs before finally restores the header, so the folded byte reaches
		// disk even when there is no marker and mangled is the same array.
		byte[] mangled = Mangle(CompressedContents, magic);
		string tempFilePath = FilePath + "_temp";

		try
		{
			using (var fileStream = File.Open(tempFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
			{
				fileStream.Write(mangled, 1, mangled.Length - 1);
			}

			if (doCopy)
			{
				if (SVGameManager.CorruptBlobDetected)
				{
					return;
				}

				SaveMainFromTemp(tempFilePath, FilePath);
                // Copies from the main file, so the backup receives whatever the main file holds
                // after promotion.
                SaveBackup(FilePath, BackupFilePathA, BackupFilePathB);
				
                if (enableAndroidBackup)
				{
					if (ioPermissionGranted)
					{
						SaveBackup(FilePath, AndroidBackupFilePathA, AndroidBackupFilePathB);
					}
					else
					{
						CheckAndroidPermissions();
					}
				}
			}

			Log("write successful to " + FilePath);
		}
		catch (IOException e)
		{
			if (SVUIManager.Instance != null)
			{
				// Set only when a UI manager exists; either dialog button clears it.
				errorDialogOpen = true;
				Action errorDialogCloseHandler = () => errorDialogOpen = false;
				SVGenericDialog.OpenLocalized("Error", "BlobIO_WriteError", "OK", errorDialogCloseHandler, errorDialogCloseHandler);
			}

			LogError("SVBlobIO::WriteCompressedContents threw an IOException!", "IOException", e.ToString());
		}
		catch (Exception e)
		{
			LogError("SVBlobIO::WriteCompressedContents threw an exception!", "UnknownException", e.ToString());
		}
		finally
		{
			// Restores the caller's zlib header so CompressedContents stays a valid stream for
			// later use or writes.
			CompressedContents[1] = savedMeow;
			CompressedContents[0] = savedBackint;
		}
	}
}

/// <summary>
/// Holds the blob in memory as text or as compressed bytes and converts between them lazily on
/// read; setting either form drops the other. Read, write and restore do nothing.
/// </summary>
public class SVBlobIO_InMemory : ISVLocalBlobStorageImmediate, ISVLocalBlobStorage
{
	byte[] _compressedContents;
	string _contents;

	public Action<string, string> OnLocalBackupRestored { get; set; }

	//READ-COMPRESSED-CONTENTS
	public void ReadContentsFromLocalStorageImmediate(bool decompress)
	{
	}

	public byte[] CompressedContents
	{
		get
		{
			// Compresses only on first access after Contents changed; if compression returns null,
			// the next access tries again.
			if (_compressedContents == null && _contents != null)
			{
				byte[] compress = SVZip.ConvertBytesZlib(System.Text.Encoding.UTF8.GetBytes(_contents), CompressionMode.Compress);
				if (compress != null)
				{
					_compressedContents = compress;
				}
			}
			return _compressedContents;
		}
		set
		{
			if (_compressedContents != value)
			{
				_compressedContents = value;
				_contents = null;
			}
		}
	}

	public string Contents
	{
		get
		{
			if (_contents == null && _compressedContents != null)
			{
				byte[] uncompressed = SVZip.ConvertBytesZlib(_compressedContents, CompressionMode.Decompress);
				if (uncompressed != null)
				{
					_contents = System.Text.Encoding.UTF8.GetString(uncompressed, 0, uncompressed.Length);
				}
			}
			return _contents;
		}
		set
		{
			if (_contents != value)
			{
				_contents = value;
				_compressedContents = null;
			}
		}
	}

	public void WriteContentsToLocalStorageImmediate()
	{
	}

	public bool IsValid()
	{
		// Decompresses first when only bytes are held.
		return Contents != null;
	}

	public bool IsNew()
	{
		return false;
	}

	public bool Restore()
	{
		return false;
	}

	public void DeleteBlobFromLocalStorage()
	{
		Contents = null;
	}
}

/// <summary>
/// Downloads friends' blobs through cloud sync, each into its own FriendBlob file without backups,
/// and tracks per-player state so that repeated requests share one download.
/// </summary>
public sealed class SVBlobLoadingManager : MonoBehaviour
{
	public delegate void LoadBlobHandler(bool success);
	public static SVBlobLoadingManager Instance;
	/// <summary>
	/// Preload budget for the component's lifetime: it only decreases, so at most five preloads
	/// start in total, while LoadUser calls for specific players are not limited.
	/// </summary>
	int _numBlobsToLoad = 5;

	private enum LoadingState
	{
		NOT,
		LOADING,
		FINISHED
	}
	
	private class LoadingStatus
	{
		public LoadingState _state;
		public LoadBlobHandler _handler; //FUNCTION Handler for when the blob is complete.
	}
	
	Dictionary<string, LoadingStatus> _preloadTable = new Dictionary<string, LoadingStatus>();

	public SVBlobLoadingManager()
	{
		// Registers the singleton in the constructor; OnDestroy clears it.
		if (GetType() == typeof(SVBlobLoadingManager))
		{
			Instance = this;
		}
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public void BeginLoadingBlobs(List<string> friends)
	{
		Log("BlobId's Pupulated : " + friends.Count);
		for (int i = 0; i < friends.Count; i++)
		{
			if (_preloadTable.ContainsKey(friends[i]) == false)
			{
				_preloadTable[friends[i]] = new LoadingStatus();
			}
		}

		ProcessBlobsForPreloading();
	}

	void ProcessBlobsForPreloading()
	{
		foreach (var status in _preloadTable)
		{
			if (_numBlobsToLoad <= 0)
			{
				break;
			}
			if (status.Value._state == LoadingState.NOT)
			{
				Log("Preloading: " + status.Key);
				_numBlobsToLoad--;
				LoadUser(status.Key, null);
			}
		}
	}

	public void LoadUser(string playerId, LoadBlobHandler handler)
	{
		Log("Loading: " + playerId);
		if (_preloadTable.ContainsKey(playerId) == false)
		{
			_preloadTable[playerId] = new LoadingStatus();
		}
		// Replaced on every call, so only the latest caller for a player is notified; preloads
		// pass null.
		_preloadTable[playerId]._handler = handler;

		switch (_preloadTable[playerId]._state)
		{
			case LoadingState.FINISHED:
				Log("Blob was Preloaded: " + playerId);
				if (_preloadTable[playerId]._handler != null)
				{
					_preloadTable[playerId]._handler(true);
				}
				break;
			case LoadingState.LOADING:
				// the callback was updated so when the blobs finish loading the new callback will be called
				break;
			case LoadingState.NOT:
				_preloadTable[playerId]._state = LoadingState.LOADING;
				InitFriendSyncAndBeginDownload(playerId);
				break;
		}
	}

	private void InitFriendSyncAndBeginDownload(string playerId)
	{
		SVCloudSyncV2 primarySvc = SVGameManager.Instance.CloudSyncInstance;

		if (primarySvc == null)
		{
			// The player was already marked LOADING by LoadUser, so after this throw the player
			// stays LOADING.
			throw new InvalidOperationException("Visit State requires a primary cloud sync instance (which is currently null).");
		}

		_preloadTable[playerId]._state = LoadingState.LOADING;

		Log("InitFriendSyncAndBeginDownload: " + playerId);

		// Backups are off, and the FriendBlob prefix selects the second marker inside SVBlobIO.
		SVCloudSyncV2 friendBlobSVC = primarySvc.New(
			delegate() { return playerId; },
			primarySvc.BlobType,
			new SVBlobIO("FriendBlob" + playerId, false),
			null
		);

		friendBlobSVC.DownloadOnly(true, CreateLoadingClosure(playerId));
	}

	private SVCloudSyncV2.SyncResultHandler CreateLoadingClosure(string playerId)
	{
		return delegate(SVCloudSyncV2.SyncResult result, object extraData)
		{
			if (result == SVCloudSyncV2.SyncResult.Downloaded)
			{
				Log("SyncResultHandler Success: " + playerId);
				// FINISHED makes later LoadUser calls for this player answer true at once.
				_preloadTable[playerId]._state = LoadingState.FINISHED;
				if (_preloadTable[playerId]._handler != null)
				{
					_preloadTable[playerId]._handler(true);
				}
			}
			else
			{
				if (_preloadTable[playerId]._handler != null)
				{
					_preloadTable[playerId]._handler(false);
				}
				// Reset after notifying so a later LoadUser or preload starts the download again.
				_preloadTable[playerId]._state = LoadingState.NOT;
			}
		};
	}

	private void Log(string msg)
	{
	}
}
