/*
 * Wraps a boost id as a reward that activates and deactivates the boost through BoostManager and
 * reads its drop-multiplier modifier.
 */
using System;

public class BoostReward : BaseReward, IRemovableReward, IGrantableReward
{
	ProtoBoost _boostData;

    public BoostReward()
    { }

	public BoostReward(string itemId, int quantity) : base(itemId, quantity) {}

	/// <summary>
	/// The first non-null lookup is cached. Grant reads the backing field right after this getter
	/// has filled it.
	/// </summary>
	private ProtoBoost boostData
	{
		get 
		{ 
			if (_boostData == null)
			{ _boostData = BoostManager.GetProtoBoostByID(ItemId); }
			return _boostData; 
		}
	}

	public bool Grant(bool allowMaxOverflow = false)
	{
        if(boostData != null) {
            BoostManager.ActivateBoost(_boostData);
            return true;
        }
        return false;
	}

	public bool IsGranted()
	{
        return BoostManager.GetActiveBoostById(ItemId) != null;
	}

	/// <summary>
	/// Returns true only if the boost was active and the deactivate call left it inactive.
	/// </summary>
	public bool Remove()
	{
        if(IsGranted()) {
            BoostManager.Instance.DeactivateBoost(ItemId);

            return !IsGranted();
        }

        return false;
	}

    /// <summary>
    /// Gives 0 for an empty id or for an id with no boost data.
    /// </summary>
    public static int GetBoostMultiplier(string BoostId) {
        if(!string.IsNullOrEmpty(BoostId)) {
            var ProtoBoost = BoostManager.GetProtoBoostByID(BoostId);
            if(ProtoBoost != null) {
				return ProtoBoost.GetAnyModifierAmountByType( BoostModifierType.LootTableGroup_DropMultiplier );
            }
        }

        return 0;
    }

    public int GetBoostMultiplier() {
        return GetBoostMultiplier(this.ItemId);
    }

    public ProtoData GetBoostedItemWithConventionDelimiter(string delimiter) {
        ProtoData item = null;
        // tokens[0] is the text before the first delimiter, or the whole id when the delimiter is
        // absent. A result that is itself a boost is turned into null.
        var tokens = ItemId.Split(new []{ delimiter }, StringSplitOptions.None);
        if(tokens != null && tokens.Length > 0) {
            string boostedId = tokens[0];
            item = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(boostedId);
            if(item is ProtoBoost) {
                item = null;
            }
        }
        return item;
    }
}
