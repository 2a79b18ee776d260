/*
 * Shows one set of GameObjects and hides another depending on whether a quest's current state
 * falls in a bitmask of accepted states. The result is cached in _isMatching and applied by
 * UpdateGfx. It is recomputed on Start, on quest events for this quest, and after entities load
 * outside visit mode. Unless disableBlobSave is set, the flag is also saved to and restored from
 * the user blob under key "s".
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectQuestStateSwitch : MonoBehaviour, IUserBlobCallbacks2{
	public GameObject[] notMatchingObjectsEnabled = null;
	public GameObject[] matchingObjectsEnabled = null;
	public bool disableBlobSave = false;
	[HideInInspector]
	public int questStatesToMatch;
	[HideInInspector]
	public int ignoreQuestEvents;
	public string _questId;
	private bool _isMatching = false;
	
	const string BLOB_KEY_STATE = "s";
	// Use this for initialization
	public void Awake(){
		TormeVexNotifications.QuestEvent += OnQuestEvent;
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		SVGameManager.VisitModeChanged += OnVisitModeChanged;
		if(!disableBlobSave){
			// Registering makes GetBlobDataToSave and RestoreFromBlobData persist the flag.
			SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
		}
	}

	/// <summary>
	/// Unsubscribes every static handler added in Awake, so a destroyed object is not called back.
	/// </summary>
	void OnDestroy(){
		TormeVexNotifications.QuestEvent -= OnQuestEvent;
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
	}
	
	void Start () {
		// A state of 2 gives the mask 1 << 2 = 4, which matches only if bit 2 of
		// questStatesToMatch is set.
		_isMatching = ((questStatesToMatch & (1 << (int)SVQuestManager.Instance.GetState(_questId))) != 0);
		UpdateGfx();
	}
		
	//Set whether or not the item is visisble based on the user state && visit mode
	public void OnVisitModeChanged(bool visitMode){
		UpdateGfx();
	}

	void OnQuestEvent(string questId, SVQuestEventType eventType)
	{
		if(questId == _questId && (ignoreQuestEvents & (1 << (int)eventType)) == 0)
		{
			_isMatching = ((questStatesToMatch & (1 << (int)SVQuestManager.Instance.GetState(_questId))) != 0);
			UpdateGfx();
			// The flag may have changed, so a save is requested to keep the blob current.
			SVGameManager.RequestSaveUserBlob();
		}
	}

	//This needs to be in order to make sure that when you login you are showing the correct prefab
	void OnEntitiesLoaded()
	{
		// In visit mode nothing is recomputed and the objects keep their current active state.
		if(!SVGameManager.VisitMode)
		{
			// An empty quest id is treated as matching.
			if(!string.IsNullOrEmpty(_questId))
				_isMatching = ((questStatesToMatch & (1 << (int)SVQuestManager.Instance.GetState(_questId))) != 0);
			else
				_isMatching = true;

			UpdateGfx();
		}
	}
	
	void UpdateGfx()
	{
		foreach(GameObject obj in notMatchingObjectsEnabled)
		{
			if(null != obj)
			{
				obj.SetActive(!_isMatching);	
			}
		}	

		foreach(GameObject obj in matchingObjectsEnabled)
		{
			if(null != obj)
			{
				obj.SetActive(_isMatching);
			}
		}
			
	}
	
	[Unbindable]
	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary();
		blob[BLOB_KEY_STATE] = _isMatching;
		return blob;
	}
	
	[Unbindable]
	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		// A missing key restores false, which means not matching.
		_isMatching = membersAndValues.GetOrDefault(BLOB_KEY_STATE, false);
		UpdateGfx();
	}
}
