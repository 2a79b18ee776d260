using System;
using UnityEngine;

/// <summary>
/// The game's cloud sync of the user blob. When the device save and the online save differ, the
/// player chooses which one to keep in Farm2CloudSyncResolveDialog.
/// </summary>
public class Farm2CloudSync : SVCloudSyncV2
{
	const string kResolveDialogName = "Farm2CloudSyncResolveDialog";

	public Farm2CloudSync(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, SVCloudSyncV2.UniqueIDTracker idTracker) : base(playerIdPredicate, blobType, localBlobStore, idTracker)
	{
	}

	public override SVCloudSyncV2 New(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, SVCloudSyncV2.UniqueIDTracker idTracker)
	{
		return new Farm2CloudSync(playerIdPredicate, blobType, localBlobStore, idTracker);
	}

	/// <summary>
	/// Asks the player; a cancelled choice leaves both copies as they are. Without the interface
	/// the copy with more XP stays.
	/// </summary>
	protected override void ResolveConflict(SVCloudSyncV2.CloudSyncInfo localInfo, SVCloudSyncV2.CloudSyncInfo remoteInfo, SVCloudSyncV2.SyncResultHandler callback)
	{
		GameObject dialog = SVUIManager.Instance != null ? SVUIManager.Instance.OpenDialogByName(kResolveDialogName) : null;
		Farm2CloudSyncResolveDialog resolveDialog = dialog != null ? dialog.GetComponent<Farm2CloudSyncResolveDialog>() : null;
		if (resolveDialog == null)
		{
			base.ResolveConflict(localInfo, remoteInfo, callback);
			return;
		}

		resolveDialog.DisplayLocalVsRemoteOptions(localInfo, remoteInfo, false, choice =>
		{
			if (choice == Farm2CloudSyncResolveDialog.Choice.KeepLocal)
			{
				KeepLocalBlob(callback);
			}
			else if (choice == Farm2CloudSyncResolveDialog.Choice.KeepRemote)
			{
				KeepRemoteBlob(callback);
			}
			else
			{
				OperationComplete(callback, SVCloudSyncV2.SyncResult.NoActionTaken);
			}
		});
	}
}
