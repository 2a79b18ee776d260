/*
 * Shows one group of objects while an orderboard recipient is locked and another group once it is
 * unlocked. Outside visit mode, the unlock state is re-evaluated from the recipient's unlock
 * expression after entities load and on every quest completion. The state is also written to and
 * read from the visit blob data under the recipient id. Loading blob data updates the state only;
 * the objects change at the next UpdateGfx, such as on a visit mode change.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectOrderboardRecipientSwitch : MonoBehaviour 
{
    public GameObject[] notUnlockedObjectsEnabled;
    public GameObject[] unlockedObjectsEnabled;
    public string _orderboardRecipientId;
    
    public string orderboardId = "Default_Orderboard_01";
    
    private bool _isUnlocked = false;
    /// <summary>
    /// This is looked up in Start. Events that arrive before then see null and leave the state
    /// unchanged.
    /// </summary>
    private Orderboard orderboard = null;
    
    public void Awake()
    {
        TormeVexNotifications.QuestEvent += OnQuestEvent;
        SVEntityChunkManager.LoadAddedEntitiesCompleteLate += OnEntitiesLoaded;
        SVGameManager.VisitModeChanged += OnVisitModeChanged;
        MiscVisitDataManager.Instance.SaveBlobData += OnSaveBlobData;
        MiscVisitDataManager.Instance.LoadBlobData += OnLoadBlobData;
    }
    
    private void OnDestroy()
    {
        TormeVexNotifications.QuestEvent -= OnQuestEvent;
        SVEntityChunkManager.LoadAddedEntitiesCompleteLate -= OnEntitiesLoaded;
        SVGameManager.VisitModeChanged -= OnVisitModeChanged;
        MiscVisitDataManager.Instance.SaveBlobData -= OnSaveBlobData;
        MiscVisitDataManager.Instance.LoadBlobData -= OnLoadBlobData;
    }
    
    private void Start()
    {
        // The cast gives null if the orderboard is missing or is not an Orderboard.
        orderboard = OrderboardManager.Instance.GetOrderboard(orderboardId) as Orderboard;
    }
    
    public void OnVisitModeChanged(bool visitMode)
    {
        UpdateGfx();
    }
    
    private void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        // Any quest completion, for any quest, triggers a re-evaluation.
        if (!SVGameManager.VisitMode && eventType == SVQuestEventType.COMPLETE && !string.IsNullOrEmpty(_orderboardRecipientId))
        {
            if(orderboard != null)
            {
                ProtoOrderRecipient recipient = orderboard.GetRecipientData(_orderboardRecipientId);
                if (recipient != null)
                {
                    // Passes true as the fallback value to EvaluateOrDefault.
                    _isUnlocked = recipient.unlockExpression.EvaluateOrDefault(true);
                    UpdateGfx();
                }
            }
        }
    }
    
    private void OnEntitiesLoaded()
    {
        if(!SVGameManager.VisitMode)
        {
            // An empty recipient id is always treated as unlocked. If an id is set but the
            // orderboard or recipient is missing, the previous value is kept.
            if (!string.IsNullOrEmpty(_orderboardRecipientId) && orderboard != null)
            {
                ProtoOrderRecipient recipient = orderboard.GetRecipientData(_orderboardRecipientId);
                if (recipient != null)
                {
                    _isUnlocked = recipient.unlockExpression.EvaluateOrDefault(true);
                }
            }
            else if (string.IsNullOrEmpty(_orderboardRecipientId))
            {
                _isUnlocked = true;
            }
            UpdateGfx();
        }       
    }
    
    private void UpdateGfx()
    {
        foreach (GameObject obj in notUnlockedObjectsEnabled)
        {
            if (null != obj)
            {
                obj.SetActive(!_isUnlocked);
            }
        }
        
        foreach (GameObject obj in unlockedObjectsEnabled)
        {
            if (null != obj)
            {
                obj.SetActive(_isUnlocked);
            }
        }
    }
    
    public void OnSaveBlobData(Dictionary<string, object> blobData)
    {
        if (!string.IsNullOrEmpty(_orderboardRecipientId))
        {
            // The entry is keyed by the recipient id, so two switches with the same id write to
            // the same entry.
            blobData[_orderboardRecipientId] = _isUnlocked;
        }
    }
    
    public void OnLoadBlobData(Dictionary<string, object> blobData)
    {
        if (!string.IsNullOrEmpty(_orderboardRecipientId))
        {
            // A missing key loads as locked. The objects are not redrawn here.
            _isUnlocked = blobData.GetOrDefault(_orderboardRecipientId, false);
        }
    }
}
