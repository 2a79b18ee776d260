/*
 * Shows one group of objects before a quest is complete and another group after. The completion
 * event for the matching quest sets the flag, redraws and requests a save. Outside visit mode, the
 * flag is recomputed from the quest manager when added entities load. Unless disableBlobSave is
 * set, the flag is saved to and restored from the user blob under a single key.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectQuestCompletedSwitch : MonoBehaviour, IUserBlobCallbacks2
{
    public GameObject[] notCompletedObjectsEnabled;
    public GameObject[] completedObjectsEnabled;
    public bool disableBlobSave;
    public string _questIdToComplete;
    private bool _isCompleted = false;
    
    public void Awake() 
    {
        TormeVexNotifications.QuestEvent += OnQuestEvent;
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
        if(!disableBlobSave)
        {
            // When disableBlobSave is true, the flag is never saved or restored through the user
            // blob.
            SVGameManager.Instance.RegisterComponentForUserBlob(this);
        }
    }
    
    private void OnDestroy()
    {
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
    }
    private void Start()
    {
        this.UpdateGfx();
    }
    public void OnVisitModeChanged(bool visitMode)
    {
        this.UpdateGfx();
    }
    
    private void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        // Only the configured quest id counts. A save request follows so that the completed flag
        // persists.
        if (eventType == SVQuestEventType.COMPLETE && questId == _questIdToComplete)
        {
            _isCompleted = true;
            UpdateGfx();
            SVGameManager.RequestSaveUserBlob();
        }
    }
    
    private void OnEntitiesLoaded()
    {
        if(!SVGameManager.VisitMode)
        {
            if (!string.IsNullOrEmpty(_questIdToComplete))
            {
                _isCompleted = SVQuestManager.isQuestCompleted(_questIdToComplete);
            }
            else
            {
                // An empty quest id is treated as already completed.
                _isCompleted = true;
            }
            UpdateGfx();
        }       
    }
    
    private void UpdateGfx()
    {
        foreach (GameObject obj in notCompletedObjectsEnabled)
        {
            if (null != obj)
            {
                obj.SetActive(!_isCompleted);
            }
        }
        
        foreach (GameObject obj in completedObjectsEnabled)
        {
            if (null != obj)
            {
                obj.SetActive(_isCompleted);
            }
        }
    }
    
    [Unbindable]
    public BlobSaveDictionary GetBlobDataToSave()
    {
        // Holds a single entry, "completed", which is the key read back in RestoreFromBlobData.
        BlobSaveDictionary data = new BlobSaveDictionary() { {"completed", _isCompleted} };
        return data;
    }
    
    [Unbindable]
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        // A missing key restores as not completed. The objects are redrawn right away, unlike the
        // orderboard switch.
        _isCompleted = membersAndValues.GetOrDefault("completed", false);
        UpdateGfx();
    }
}
