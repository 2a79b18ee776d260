/*
 * Keeps a shared dictionary of miscellaneous data that other code writes and reads through the
 * SaveBlobData and LoadBlobData events. On save, subscribers fill the dictionary before it is
 * stored under "miscData". On a restore, subscribers receive the stored dictionary. On leaving
 * visit mode, they receive the in-memory dictionary again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class MiscVisitDataManager : MonoBehaviour, IUserBlobCallbacks2 {
	public event Action<Dictionary<string, object>> LoadBlobData;
	public event Action<Dictionary<string, object>> SaveBlobData;

	static MiscVisitDataManager _instance;

	private Dictionary<string, object> _persistentData;

	public static MiscVisitDataManager Instance {
		get {
			return _instance;
		}
	}

	public MiscVisitDataManager()
	{
		_instance = this;
	}

	public void Awake() {
		_persistentData = new Dictionary<string, object> ();
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);

		SVGameManager.MiscVisitDataBlobRestore += RestoreFromBlobData;
		SVGameManager.VisitModeChanged += OnVisitModeChanged;
	}

	public void OnDestroy() {
		SVGameManager.MiscVisitDataBlobRestore -= RestoreFromBlobData;
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
	}

	public BlobSaveDictionary GetBlobDataToSave ()
	{		
		var blob = new BlobSaveDictionary ();
		// With no subscribers, or before Awake, the blob is saved without a "miscData" key.
		if ((SaveBlobData != null) && (_persistentData != null)) {
			SaveBlobData(_persistentData);
			blob.Add ("miscData", new BlobSaveDictionary (_persistentData.GetEnumerator (), true));
		}
		return blob;
	}

	public void RestoreFromBlobData (Dictionary<string, object> dict)
	{
		var miscData = dict.GetDictionary ("miscData");
		if ((LoadBlobData != null) && (miscData != null)) {
			LoadBlobData (miscData);
		}
	}

	public void OnVisitModeChanged (bool visitMode) {
		if ((visitMode == false) && (LoadBlobData != null) && (_persistentData != null)) {
			// return to play. reload .presist data from suspended
			LoadBlobData(_persistentData);
		}
	}
}
