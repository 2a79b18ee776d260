/*
 * Handles one obstacle stage that the player clears by spending a tool item. A tap opens tool
 * interaction mode. Once ActivateStage has run, OnClear checks that the player holds the cost item
 * and that the loot fits in storage, then deducts the cost, raises the static event and completes
 * the stage. Completion hides the visual, shows the transition effects, then spawns loot, invokes
 * the activation callback and destroys the object. All cost and loot data come from the first
 * clearing part of the lazily loaded proto data.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SVDataScript))]
public class ObstacleStage : MonoBehaviour
{
    public delegate void ObstacleStageCompleteTappedHandler(ProtoMill interactData, int recipeIndex);

    public static event ObstacleStageCompleteTappedHandler ObstacleStageCompleteTap;
    
    /// <summary>
    /// Raises the event with null data and recipe index 0, and only when at least one listener is
    /// subscribed.
    /// </summary>
    public static void ObstacleStageCompleteTapped()
    {
        if (ObstacleStage.ObstacleStageCompleteTap != null)
        {
            ObstacleStage.ObstacleStageCompleteTap(null, 0);
        }
    }

    public GameObject currentVisual;
    public GameObject transitionEffects;
    public float transitionLength = 1.0f;

    private ProtoObstacles _protoData;
    private System.Action _completionCallback;
    /// <summary>
    /// Stays false until ActivateStage runs, and is set back to false on completion, so OnClear
    /// does nothing outside that window.
    /// </summary>
    private bool _active = false;

    public void ActivateStage(System.Action completionCallback)
    {
        _completionCallback = completionCallback;
        _active = true;
    }
    
    protected void CompleteStage()
    {
        _active = false;

        currentVisual.SetActive(false);
        if (transitionEffects != null)
        {
			transitionEffects.SetActive(true);
		}
        // Coroutines cannot start on an inactive object, so the transition delay is skipped and
        // loot spawns immediately.
        if (gameObject.activeInHierarchy)
	        StartCoroutine(DestroyAfter(transitionLength));
        else
            SpawnLootAndDestroy();
    }

    public void Setup(RemovableObstacle obstacle)
    {
    }

    private bool CheckPayment(SVInventory currency, Dictionary<string, int> requiredItems)
    {
        if (!InventoryHelper.CheckItems(requiredItems, currency))
        {
            ProtoInventoryItem protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(ProtoData.clearingParts[0].costItem);
            if (protoData != null)
                ToasterHelper.ShowInfoToaster(protoData.GetItemDescription(), 3f, protoData.icon, false);

            return false;
        }
        return true;
    }

    private bool CheckOverflow()
    {
        Dictionary<string, int> output =
            LootTableManager.Instance.PeekDoobers(ProtoData.clearingParts[0].multiRollLoottables[0].Key, null);
        var result = FarmStorageManager.Instance.CheckForOverflow(output);
        // While the FTUE is active, a full barn does not block clearing; otherwise the upgrade
        // dialog is shown and clearing is refused.
        if (!result.success && !FTUEManager.IsFTUEActive())
        {
            FarmStorageManager.ShowUpgradeDialog(result, FarmStorageType.Barn);
            return false;
        }

        return true;
    }

    public bool OnTap(SVTapEvent gesture)
    {
        ToolInteractController.Instance.EnterInteractionMode(ProtoData.clearingParts[0].costItem, ProtoData.clearingParts[0].costAmount, transform.parent.gameObject);
        return true;
    }
    
    public bool OnClear(string clearingTool)
    {
        // A wrong tool or an inactive stage returns true with no effect; only a failed payment or
        // storage check returns false.
        if (_active && ProtoData.clearingParts[0].costItem.CompareTo(clearingTool) == 0)
        {
            var player = SVPlayer.Instance;

            // get currency
            var currency = player.GetInventory("currency");
            
            var requiredItems = new Dictionary<string, int>();
            requiredItems[ProtoData.clearingParts[0].costItem] = ProtoData.clearingParts[0].costAmount;

            // Payment is checked first, so a shortfall shows only the item toaster and never the
            // storage dialog. The cost is deducted before the event and completion run.
            if (CheckPayment(currency, requiredItems) && CheckOverflow())
            {
                InventoryHelper.DeductRequirements(requiredItems, currency, "ObstacleStage.OnClear");
                ObstacleStageCompleteTapped();
                InventoryHelper.AddProgress();
                CompleteStage();
                return true;
            }

            return false;
        }
        
        return true;
    }

    System.Collections.IEnumerator DestroyAfter(float time)
    {
        yield return new WaitForSeconds(time);
        // Loot spawns only after the transition delay.
        SpawnLootAndDestroy();
    }

    void SpawnLootAndDestroy()
    {
        // Loot comes from the first loot table of the first clearing part, the same table
        // CheckOverflow peeks.
        var lootArgs = new LootArgs(ProtoData.clearingParts[0].multiRollLoottables[0].Key);
        LootTableManager.Instance.SpawnDoobersAt(lootArgs, transform.position);
        // The callback comes from ActivateStage, which must run first because OnClear only
        // completes an active stage.
        _completionCallback.Invoke();
        Destroy(gameObject);
    }
    
    //label
    void SetLabel(GameObject obj, string lblChildName, string text)
    {
        var lbl = GetComponentInChild<UILabel>(obj, lblChildName);
        if (lbl != null) lbl.text = text;
    }

    T GetComponentInChild<T>(GameObject obj, string childName) where T:Component
    {
		// find gameobject
		Transform t = obj.transform.Find(childName);
		// Searches only by the given child name under obj, and returns null when that child is
		// missing.
		if (t != null && t.gameObject != null)
		{
			return t.gameObject.GetComponent<T>();
		}
		return null;
	}

    private ProtoObstacles ProtoData
    {
        get
        {
            // Loaded once from the SVDataScript instance name and cached; a null result is looked
            // up again on the next access.
            if (_protoData == null)
            {
                var dataScript = GetComponent<SVDataScript>();

                _protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoObstacles>(dataScript.ProtoInstanceName);
            }
            return _protoData;
        }
    }
}
