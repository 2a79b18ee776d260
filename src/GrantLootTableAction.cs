/*
 * Spawns a loot table's rewards as doobers at a scene object, once per quest. It records a flag
 * and grants only while that flag reads 0. The parameters are the table id, the anchor object
 * name, a custom-timing switch with collection and pause times, and the active quest name. With
 * custom timing, the loot is rolled here and each doober's times are overridden. Otherwise
 * LootTableManager spawns the doobers itself.
 */
using System.Collections.Generic;
using UnityEngine;

[PreserveAttribute(AllMembers = true)]
public class GrantLootTableAction : PelneVexActionController
{
    public string lootTableId = string.Empty;
    public string gameObjectName = string.Empty;
    public bool customTime = false;
    public float collectionTime = 0.0f;
    public float pauseTime = 0.0f;
    public string activeQuestName;

    public GrantLootTableAction(PelneVexAction data) : base(data)
    {
        lootTableId = data.param1;
        gameObjectName = data.param2;
        customTime = GetBool(data.param3);
        collectionTime = GetFloat(data.param4);
        pauseTime = GetFloat(data.param5);
        activeQuestName = data.param6;
    }

    public override void Start()
    {
        if (!string.IsNullOrEmpty(lootTableId))
        {
            // The key joins the quest name, the table id and "_glta". For example, quest "Q1" and
            // table "T" give "Q1T_glta". A null quest name simply adds nothing to the key.
            string flagKey = activeQuestName + lootTableId + "_glta";
            if (InventoryHelper.GetFlag(flagKey) == 0)
            {
                // Vector3.one is the fallback spawn position when no object name is given or the
                // named object is not found.
                Vector3 spawnPoint = Vector3.one;
                if (!string.IsNullOrEmpty(gameObjectName))
                {
                    GameObject go = GameActionUtils.FindObjectByName(gameObjectName);
                    if (go != null)
                    {
                        spawnPoint = go.transform.position;
                    }
                }

                LootArgs args = new LootArgs(lootTableId);

                if (customTime)
                {
                    // Get a set of loot to spawn
                    Dictionary<string, int> spawnList = LootTableManager.Instance.RollDoobers(args);

                    int cnt = 0;
                    foreach (KeyValuePair<string, int> pair in spawnList)
                    {
                        // Spawn a doober for each item in our spawnList
                        GameObject dooberObj = SVUIManager.Instance.CreateDooberForResource(pair.Key, pair.Value, spawnPoint, 0.0f, cnt);
                        if (dooberObj != null)
                        {
                            // If this doober needs its defaults overridden, do that
                            SVDoober doober = dooberObj.GetComponent<SVDoober>();
                            if (doober != null)
                            {
                                doober.PauseTime = pauseTime;
                                doober.CollectionTime = collectionTime;
                            }
                        }
                        ++cnt;
                    }
                }
                else
                {
                    LootTableManager.Instance.SpawnDoobersAt(args, spawnPoint);
                }

                InventoryHelper.Flags.Add(flagKey, 1, activeQuestName);
            }
        }

        _isComplete = true;
    }
}
