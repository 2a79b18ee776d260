/// <summary>
/// Exposes one boost's display values to a view: its drop-multiplier amount, icon, duration, owned
/// and maximum consumable counts, whether it can be activated, and the name and description of its
/// consumable item. Until Initialize receives a ProtoBoost as its first model, each getter falls
/// back to 0, false, an empty string or null, and the duration text formats 0 seconds.
/// </summary>
public class BoostRewardViewModel : ViewModelBase
{
	private const int REQUIRED_ARGUMENT_COUNT = 1;

	private ProtoBoost _protoBoost;

	public override void Initialize(ViewModelBase parent, params System.Object[] models)
	{
		base.Initialize(parent, models);

		// Extra models after the first are ignored.
		if(models.Length >= REQUIRED_ARGUMENT_COUNT && models[0] is ProtoBoost)
		{
			_protoBoost = models[0] as ProtoBoost;
		}
	}

	private bool IsBoostValid()
	{
		if(_protoBoost == null)
			return false;

		return true;
	}

	public int getBoostPercent
	{
		get
		{
			// Returns the amount of the first drop-multiplier modifier, or 0 when there is none.
			if(IsBoostValid() && _protoBoost.mods != null)
			{
				foreach(var mod in _protoBoost.mods)
				{
					if(mod.type == BoostModifierType.LootTableGroup_DropMultiplier)
					{
						return mod.amount;
					}
				}
			}

			return 0;
		}
	}	
	
	public string getBoostIcon
	{
		get
		{
			if(IsBoostValid())
			{
				return _protoBoost.icon;
			}
			
			return string.Empty;
		}
	}

	public int getBoostDurationSeconds
	{
		get
		{
			if(IsBoostValid())
			{
				return _protoBoost.duration;
			}

			return 0;
		}
	}

	public string getBoostDurationText
	{
		get
		{
			return SVTime.SecondsAsFormattedString(getBoostDurationSeconds);
		}
	}
	
	public int getOwnedBoosts
	{
		get
		{
			if(IsBoostValid())
			{
				return BoostManager.GetConsumableCount(_protoBoost);
			}

			return 0;
		}
	}

	public int getMaxOwnedBoosts
	{
		get
		{
			if(IsBoostValid())
			{
				return BoostManager.GetConsumableMaxCount(_protoBoost);
			}

			return 0;
		}
	}

	public bool canUseForFree
	{
		get
		{
			if(IsBoostValid())
			{
				return BoostManager.CanUseForFree(_protoBoost);
			}
			
			return false;
		}
	}

	public bool canActivateBoost
	{
		get
		{
			if(IsBoostValid())
			{
				// Either a free use or enough owned consumables allows activation.
				return canUseForFree || BoostManager.HasEnoughConsumablesToActivate(_protoBoost);
			}

			return false;
		}
	}

	public string getBoostName
	{
		get
		{
			// The name and description come from the boost's consumable inventory item. A boost
			// without one, or whose item id has no data, gives null.
			if(IsBoostValid() && !string.IsNullOrEmpty(_protoBoost.consumableItemId))
			{
				var invIt = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoBoost.consumableItemId);
				return invIt == null ? null : invIt.GetItemName();
			}
			return null;
		}
	}

	public string getBoostDescription
	{
		get
		{
			if(IsBoostValid() && !string.IsNullOrEmpty(_protoBoost.consumableItemId))
			{
				var invIt = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_protoBoost.consumableItemId);
				return invIt == null ? null : invIt.GetItemDescription ();
			}
			return null;
		}
	}

    public int getBoostMultiplier {
        get {
            if(IsBoostValid()) {
                return _protoBoost.GetAnyModifierAmountByType(BoostModifierType.LootTableGroup_DropMultiplier);
            }  

            return 0;
        }
    }
}
