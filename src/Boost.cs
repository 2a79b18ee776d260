/*
 * Represents one boost instance built from boost data: its start and end times, its duration, its
 * scheduled flag, the effect objects it spawned, and the modifiers that change game values while
 * it runs. The constructors derive the duration, taking it from consumables when the data duration
 * is negative, and fill the times either from save data or from a given start time. Activate
 * spawns the prefabs and activates the modifiers, and Deactivate undoes both. ApplyBoost passes a
 * value through the matching modifiers. The static helpers build price text, split prefab lists
 * and find which boosts affect a loot table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class Boost
{
    private const string kLogGroup = "Boost";

    private ProtoBoost          _data;
    
    private long                _startTime;
	private long				_endTime;					// Could be changed by modifiers.
    private int                 _duration;                  // Seconds.
    private bool                _isScheduled;

    /// <summary>
    /// Objects created by Activate; Deactivate stops or destroys them and then clears the list.
    /// </summary>
    private List<GameObject>    _spawnedObjects = new List<GameObject>(0);
    
    public Boost()
    {
         
    }
    
    public Boost(ProtoBoost protoBoost, Dictionary<string, object> saveData)
    {
        _data = protoBoost;

        _duration = _data.duration;

        // A negative data duration with a consumable id takes its duration from the consumable. If
        // enough consumables are held to pay, it uses their remaining lifetime; otherwise it uses
        // the item's self-destruct time. Without a consumable id the duration stays negative, and
        // IsActive and HasExpired treat a negative duration as indefinite.
        if (_duration < 0 && string.IsNullOrEmpty(_data.consumableItemId) == false)
        {
            // Get the time given for consuming a full consumable stack
            ProtoInventoryItem consumable = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_data.consumableItemId) as ProtoInventoryItem;
            
            if (consumable != null)
            {
                int hasConsumable = BoostManager.GetConsumableCount(_data);
                int consumptionCount = BoostManager.GetConsumableAmount(_data);
                
                if (hasConsumable >= consumptionCount && hasConsumable > 0)
                {
                    _duration = SelfDestructingItems.Instance.GetLifetime(_data.consumableItemId);
                }
                else
                {
                    _duration = consumable.selfDestructSeconds;
                }
            }
        }

        if(saveData != null)
        {
            // Save data overwrites the start time, duration, scheduled flag and end time, so the
            // saved duration replaces the consumable-based one computed above.
            LoadSaveData(saveData);
        }
        
        // Saves without an end time get one from start plus duration; for example, a start of 1000
        // and a duration of 600 give 1600.
        if(_endTime == 0)
        {
            _endTime = startTime + _duration;
        }
    }
    
    public Boost(ProtoBoost protoBoost, long startTime, bool isScheduled, int durationOverride = -1)
    {
        _data = protoBoost;

        _startTime = startTime;
        _duration = _data.duration;

        if (_duration < 0 && string.IsNullOrEmpty(_data.consumableItemId) == false)
        {
            // Get the time given for consuming a full consumable stack
            ProtoInventoryItem consumable = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_data.consumableItemId) as ProtoInventoryItem;
            
            if (consumable != null)
            {
                int hasConsumable = BoostManager.GetConsumableCount(_data);
                int consumptionCount = BoostManager.GetConsumableAmount(_data);
                
                if (hasConsumable >= consumptionCount && hasConsumable > 0)
                {
                    _duration = SelfDestructingItems.Instance.GetLifetime(_data.consumableItemId);
                }
                else
                {
                    _duration = consumable.selfDestructSeconds;
                }
            }
        }

        // Only a positive override applies; the default of -1, and 0, keep the derived duration.
        if (durationOverride > 0)
        {
            _duration = durationOverride;
        }

        // A new instance always has an end of 0 here, so the end is always start plus duration.
        // For a duration of -1 this puts the end one second before the start, which IsActive and
        // HasExpired ignore.
        if (_endTime == 0)
        {
            _endTime = startTime + _duration;
        }
        
        _isScheduled = isScheduled;   
    }

    public ProtoBoost Data
    {
        get { return _data; }
    }

	public string id
	{
		get { return _data.id; }
	}
	
	public long startTime
	{
		get { return _startTime; }
	}
	
	public long endTime
	{
		get { return _endTime; }
        // Changing the end does not update the duration, while GetRemainingDuration and the expiry
        // checks follow the new end.
        set { _endTime = value; }
	}
    
    public int duration
    {
        get { return _duration; }
    }

    public bool isScheduled
    {
        get { return _isScheduled; }
    }

    public static void Acquire(ProtoBoost protoBoost)
    {
        // Calls AcquireModifier on each modifier of the data without creating a Boost instance.
        if (protoBoost.mods != null)
        {
            foreach (ProtoBoostModifier modifier in protoBoost.mods)
            {
                modifier.AcquireModifier();
            }
        }
    }

    public void Activate()
    {
        if(_data != null)
        {
            // Names come from splitting the prefab string; names that fail to load are skipped,
            // and each loaded object is placed at the world origin.
            List<string> prefabNames = GetPrefabNames(_data);

            foreach(string prefabName in prefabNames)
            {
                GameObject prefab = SVAssetManager.Load<GameObject>(prefabName);
    
                if(prefab != null)
                {
                    GameObject newObject = Object.Instantiate(prefab) as GameObject;
    
                    if(newObject != null)
                    {
                        newObject.transform.position = Vector3.zero;
                        
                        _spawnedObjects.Add(newObject);
                    }
                }    
            }
        }
        
        if(_data.mods != null)
        {
            foreach(ProtoBoostModifier modifier in _data.mods)
            {
                modifier.ActivateModifier(this);
            }
        }
    }

    public void Deactivate()
    {
        foreach(GameObject spawnedObject in _spawnedObjects)
        {
            // Objects with an animation controller are told to stop rather than destroyed, and
            // they are dropped from the list either way.
            BoostAnimationController anim = spawnedObject.GetComponentInChildren<BoostAnimationController>();

            if (anim != null)
            {
                anim.Stop();
            }
            else
            {
                Object.Destroy(spawnedObject);
            }
        }

        _spawnedObjects.Clear();
        
        if(_data.mods != null)
        {
            foreach(ProtoBoostModifier modifier in _data.mods)
            {
                modifier.DeactivateModifier(this);
            }
        }
    }
    
    public long GetRemainingDuration()
    {
        if(_data == null)
        {
            return 0;
        }
        
        // Clamped at zero: an end of 1000 at a current time of 1200 gives 0, not -200. Indefinite
        // boosts are also measured against the stored end.
        long remainingDuration = _endTime - SVTime.CurrentUnix();
        
        if(remainingDuration < 0)
        {
            remainingDuration = 0;
        }

        return remainingDuration;
    }
    
    public long GetExpireTimestamp()
    {
        return _endTime;
    }

    public bool IsActive()
    {
        // If it's an indefinite duration it's always active

        if (_duration < 0)
        {
            return true;
        }

        long currentTime = SVTime.CurrentUnix();
        // A boost is active from its start, inclusive, to its end, exclusive. At exactly the end
        // time IsActive is false and HasExpired is still false, because HasExpired needs the time
        // to be past the end.
        return _startTime <= currentTime && _endTime > currentTime;
    }

    public bool HasExpired()
    {
        // Duration of -1 means it lasts indefinitely.
        if (_duration < 0)
        {
            return false;
        }

        return SVTime.CurrentUnix() > _endTime;
    }

    public BlobSaveDictionary GetSaveData()
    {
        return new BlobSaveDictionary
        {
            { "startTime", _startTime },
            { "duration", _duration },
            { "isScheduled", _isScheduled },
			{ "endTime", _endTime }
        };
    }
    
    private void LoadSaveData(Dictionary<string, object> data)
    {
        // Missing keys load as 0 or false.
        _startTime = data.GetOrDefault("startTime", 0);
        _duration = data.GetOrDefault("duration", 0);
        _isScheduled = data.GetOrDefault("isScheduled", false);
		_endTime = data.GetOrDefault("endTime", 0);
    }
    
    public object ApplyBoost(object valueToBoost, BoostModifierType type, params object[] parameters)
    {
        if( _data == null || _data.mods == null)
        {
            return valueToBoost;
        }

        // Every modifier of the requested type is applied in list order, each one taking the
        // previous result, so two matching modifiers compound.
        foreach (ProtoBoostModifier modifier in _data.mods)
        {
            if (modifier.type == type)
            {
                valueToBoost = modifier.ApplyModifier(valueToBoost, parameters);
            }
        }

        return valueToBoost;
    }
    
    /// <summary>
    /// Same chaining as the object overload, for int values.
    /// </summary>
    public int ApplyBoost(int valueToBoost, BoostModifierType type, params object[] parameters)
    {
        if( _data == null || _data.mods == null)
        {
            return valueToBoost;
        }

        foreach (ProtoBoostModifier modifier in _data.mods)
        {
            if (modifier.type == type)
            {
                valueToBoost = modifier.ApplyModifier(valueToBoost, parameters);
            }
        }

        return valueToBoost;
    }
    
    public float ApplyBoost(float valueToBoost, BoostModifierType type, params object[] parameters)
    {
        if( _data == null || _data.mods == null)
        {
            return valueToBoost;
        }

        foreach (ProtoBoostModifier modifier in _data.mods)
        {
            if (modifier.type == type)
            {
                valueToBoost = modifier.ApplyModifier(valueToBoost, parameters);
            }
        }

        return valueToBoost;
    }
    
    public string ApplyBoost(string valueToBoost, BoostModifierType type, params object[] parameters)
    {
        if( _data == null || _data.mods == null)
        {
            return valueToBoost;
        }

        foreach (ProtoBoostModifier modifier in _data.mods)
        {
            if (modifier.type == type)
            {
                valueToBoost = modifier.ApplyModifier(valueToBoost, parameters);
            }
        }

        return valueToBoost;
    }

    public static string GetPriceText(ProtoBoost protoBoost, bool isFree = false, bool noPrice = false)
    {
        string buttonText;
        
        // Precedence is: free, then paying with consumables, then a plain buy label when noPrice
        // is set, then the formatted price. A free boost never shows a consumable label, even when
        // consumables are held.
        if (isFree)
        {
            buttonText = ZLoc.T2("Dialogs", "Event_MarketCard_Boost_Free");
        }
        else if (BoostManager.HasEnoughConsumablesToActivate(protoBoost))
        {
            int consumptionCount = BoostManager.GetConsumableAmount(protoBoost);

			// A count above 1 uses the multiple-consumables text with the amount filled in; a
			// count of 1 uses the single text.
			if(consumptionCount > 1)
			{
				buttonText = ZLoc.T2("Dialogs", "Event_Boost_MarketCard_UseMultipleConsumables", "amount", consumptionCount);
			}
			else
			{
				buttonText = ZLoc.T2("Dialogs", "Event_Boost_MarketCard_UseSingleConsumable");
			}
        }
        else if(noPrice == true)
        {
            buttonText = ZLoc.T2("Dialogs", "Event_Boost_MarketCard_BuyButton");
        }
        else
        {
            buttonText = LocaleFormatter.formatNumber(protoBoost.GetPrice(), "number");
        }

        return buttonText;
    }

    public static List<string> GetPrefabNames(ProtoBoost protoBoost)
    {
        char[] splitChars = { ',', ';' };
        // Splits on commas and semicolons, so "A;B,C" gives A, B and C; adjacent separators
        // produce empty entries.
        List<string> prefabs = protoBoost.prefabs.Split(splitChars).ToList();

        if (prefabs != null && prefabs.Count > 0)
        {
            return prefabs;
        }

        return null;
    }

    public static bool IsBoostApplicableToLootTable(string lootTableId, Boost boost = null)
    {
        return IsBoostApplicable(lootTableId, null, boost);
    }

    // Loot Table Boosts
    // NOTE: The overload with a Boost parameter must take boosts that are about to expire into account 
    // (e.g. If a user bought packs from the RV and the window is still open after the Boost has expired).
    public static bool IsBoostApplicable(string lootTableId, string itemId, Boost boost)
    {
        List<Boost> boosts = new List<Boost>(0);

        // With no specific boost, every boost currently active in BoostManager is checked. A given
        // boost is checked alone, whatever its expiry, as the note above requires.
        if (boost == null)
        {
            boosts.AddRange(BoostManager.Instance.ActiveBoosts);
        }
        else
        {
            boosts.Add(boost);
        }

        return AnyBoostApplicable(lootTableId, itemId, boosts);
    }

    public static bool AnyBoostApplicable(string lootTableId, string itemId, List<Boost> boosts)
    {
        return (GetApplicableBoosts(lootTableId, itemId, boosts).Count > 0);
    }

    public static List<Boost> GetApplicableBoosts(string lootTableId, string itemId, List<Boost> boosts)
    {
        List<Boost> applicableBoosts = new List<Boost>(0);

        if (boosts != null)
        {
            foreach (Boost boost in boosts)
            {
                if (boost != null)
                {
                    // A boost counts if it has any of three loot table modifier types for the
                    // table and item; the else-if chain adds each boost at most once.
                    if (boost.Data.HasModifierOfType(BoostModifierType.LootTable_DropAmount, lootTableId, itemId) == true)
                    {
                        applicableBoosts.Add(boost);
                    }

                    else if (boost.Data.HasModifierOfType(BoostModifierType.LootTableGroup_DropMultiplier, lootTableId, itemId) == true)
                    {
                        applicableBoosts.Add(boost);
                    }

                    else if (boost.Data.HasModifierOfType(BoostModifierType.LootTable_BonusHeroDropRate, lootTableId, itemId) == true)
                    {
                        applicableBoosts.Add(boost);
                    }
                }
            }
        }
        
        return applicableBoosts;
    }
}
