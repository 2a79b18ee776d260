/*
 * Cloud sync variant for a player id conflict, where NormalSync never uploads. If the local blob
 * is valid, it reads the raw contents and goes straight to the base class's HandleCASFailure path.
 * When a runtime flag is set, admin modification counter differences are absorbed. A higher remote
 * counter is written into the local info, the game manager's info and the stored blob JSON, and
 * then the CAS and id tracker are invalidated. A lower remote counter is lifted to the local value
 * instead. KeepLocalBlob reports Uploaded without uploading anything.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin;

public class Farm2CloudSyncPlayerIdConflict : Farm2CloudSync {

	public Farm2CloudSyncPlayerIdConflict(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, SVCloudSyncV2.UniqueIDTracker idTracker) : base (playerIdPredicate,  blobType, localBlobStore, idTracker)
    {
	}

    //Inherited Methods.
    public override SVCloudSyncV2 New(Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, SVCloudSyncV2.UniqueIDTracker idTracker) {
		// Returning this type keeps the conflict behaviour on instances the base class creates
		// through New.
		return new Farm2CloudSyncPlayerIdConflict (playerIdPredicate, blobType, localBlobStore, idTracker);
	}     

    public override void NormalSync(SVCloudSyncV2.SyncResultHandler callback)
    {
        if (!LocalBlobStore.IsValid())
        {
            LogVerbose("NormalSync: Local blob still does not exist.  Bailing out.");
            OperationComplete(callback, SVCloudSyncV2.SyncResult.NoActionTaken);
            return;
        }
        LogVerbose("NormalSync: Skipping upload.  Calling HandleCASFailure.");
        // The contents are read still compressed, just before handing off to HandleCASFailure.
        LocalBlobStore.ReadContentsFromLocalStorageImmediate(decompress: false);
        HandleCASFailure(callback);
    }

    protected override bool HandleAdminModificationCounterDifference(SVCloudSyncV2.CloudSyncInfo remoteBlob, SVCloudSyncV2.CloudSyncInfo localBlob, byte[] remoteCompressedBlob,  SVCloudSyncV2.SyncResultHandler callback)
    {
        // With the flag unset, neither counter is touched and the method still returns false.
        if (SVZRuntime.GetOrDefault("AbsorbAdminModificationCounterDifference", 0) == 1)
        {
            if (remoteBlob.AdminModificationCounter > localBlob.AdminModificationCounter)
            {
                localBlob.AdminModificationCounter = remoteBlob.AdminModificationCounter;
                SVGameManager.Instance.LocalCloudSyncInfo.AdminModificationCounter = localBlob.AdminModificationCounter;
                // This read decompresses, because the JSON below has to be parsed and edited.
                LocalBlobStore.ReadContentsFromLocalStorageImmediate(decompress: true);
                //It will always be a dictionary.
                var localBlobContent = ZMiniJSON.Json.Deserialize(LocalBlobStore.Contents) as Dictionary<string, object>;
                //It will always be present, otherwise, this blob would be corrupt.
                var localBlobMetaData = localBlobContent is Dictionary<string, object> ? localBlobContent.GetDictionary("MetaData") : null;
                //It will always be present, otherwise, this blob would be corrupt.
                var localBlobCloudSyncInfo = localBlobMetaData is Dictionary<string, object> ? localBlobMetaData.GetDictionary("CloudSyncInfo") : null;
                if (localBlobCloudSyncInfo is Dictionary<string, object>){
                	localBlobCloudSyncInfo["AdminModificationCounter"] = localBlob.AdminModificationCounter;
                    // Clearing CompressedContents keeps stale compressed data from standing
                    // alongside the rewritten Contents.
                    LocalBlobStore.CompressedContents = null;
                    LocalBlobStore.Contents = ZMiniJSON.Json.Serialize(localBlobContent);
                    LocalBlobStore.WriteContentsToLocalStorageImmediate();
                }
                InvalidateCASAndIdTracker();
            } else {
                // Example: with remote 2 and local 5, the remote info is set to 5 so the counters
                // match.
                remoteBlob.AdminModificationCounter = localBlob.AdminModificationCounter;
            }
        }
        // Every branch returns false.
        return false;      
    }

    protected override void KeepLocalBlob(SVCloudSyncV2.SyncResultHandler callback)
    {
        // Reports Uploaded to the callback without making any upload call.
        OperationComplete (callback, SVCloudSyncV2.SyncResult.Uploaded);
    }
}
