/*
 * Brings the saved farm up to blob version 5 once the added entities finish loading. It steps
 * through upgrade records one version at a time and stores the version reached in an inventory
 * flag. TryUpgrade runs the first record whose source versions include the current version, spawns
 * any entities registered for the target version, and returns that target. The loop stops at 5, or
 * as soon as no step applies.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlobUpgradeManager : MonoBehaviour
{
    public static BlobUpgradeManager Instance = null;

    public BlobUpgradeManager()
        : base()
    {
        // Instance is assigned in the constructor rather than in Awake.
        Instance = this;
    }

    private void Awake()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete += OnLoadEntityComplete;
    }

    private void OnDestroy()
    {
        SVEntityChunkManager.LoadAddedEntitiesComplete -= OnLoadEntityComplete;
    }

#region Members
    public void OnLoadEntityComplete()
    {
        // Get what the current version is
        int currentVersion = InventoryHelper.GetFlag("BlobUpgradeVersion");

        // If this is the first time we have opened the farm on these blocks
        // (i.e. first time on this new version of game setup) we just set the version.
        if (currentVersion == 0 && SVLevelManager.Instance.Level == 1 && SVLevelManager.Instance.XP == 0)
        {
            List<GameObject> entites = SVGameManager.Instance.FindExNames("Generic_Plot_01_a");
            // Only when no such entity exists does the version jump to 5; otherwise the normal
            // upgrade chain runs from 0.
            if (entites.Count == 0)
            {
                currentVersion = 5;
            }
        }

        while (currentVersion < 5)
        {
            int newVersion = TryUpgrade(currentVersion);

            // A step that returns the same version means no record matched, so the loop stops and
            // that version is saved; for example, 2 stays 2, and later loads try again from 2.
            if (currentVersion == newVersion)
            {
                break;
            }
            else
            {
                currentVersion = newVersion;
            }
        }
        InventoryHelper.SetFlag("BlobUpgradeVersion", currentVersion);
    }

    public int TryUpgrade(int currentVersion)
    {
        Dictionary<string, ProtoBlobUpgrade> upgrades = PelneVexDatabase.GetDataByType<ProtoBlobUpgrade>(true);

        foreach (ProtoBlobUpgrade upgrade in upgrades.Values)
        {
            if (upgrade.fromVersions.IncludesValue(currentVersion))
            {
                SVDebugLog.SplunkLog("BlobUpgradeManager.TryUpgrade upgrading currentVersion=" + currentVersion + " toVersion=" + upgrade.toVersion);
                upgrade.perform();
                // Entities listed for the target version are created at their stored positions
                // after the record's perform call.
                if (SVGameManager.Instance.BlobUpgradeEntities.ContainsKey(upgrade.toVersion))
                {
                    List<KeyValuePair<string, Vector3>> graphList = SVGameManager.Instance.BlobUpgradeEntities[upgrade.toVersion];
                    if (graphList != null)
                    {
                        foreach (var graphData in graphList)
                        {
                            GameObject prefab = SVAssetManager.Load<GameObject>(graphData.Key);
                            GameObject entity = SVEntitiesManager.CreateEntity(prefab, graphData.Value, 1);
                            SVEntitiesManager.Instance.MoveEntity(entity);
                        }
                    }
                }
                // The first matching record wins, in the dictionary's enumeration order.
                return upgrade.toVersion;
            }
        }

        SVDebugLog.SplunkLog("BlobUpgradeManager.TryUpgrade no valid upgrades found for currentVersion=" + currentVersion);
        return currentVersion;
    }
    #endregion
}
