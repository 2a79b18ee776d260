/*
 * Describes one reward as an item id plus a quantity, saves and restores it as a two-key blob, and
 * builds the matching reward subclass from a data id. CreateRewardFromSaveData reads the saved id,
 * lets CreateRewardFromProtoId pick the subclass, then restores the saved fields onto that object.
 * Subclasses that add saved state extend the two virtual persistence methods.
 */
using System.Collections.Generic;
using Legacy.Wellezo.Dravalin.ZLocalization;

public class BaseReward : IPersistableReward, IViewableReward
{
	private IProtoItem _cachedProtoItem;

	private const string PERSISTENCE_ITEM_KEY = "id";
    private const string PERSISTENCE_QTY_KEY = "qty";

	public BaseReward()
	{ }

	public BaseReward (string itemId, int quantity) {
				ItemId = itemId;
				Quantity = quantity;
		}

	public string ItemId { get; protected set; }
	public int Quantity { get; set; }

	/// <summary>
	/// Only a non-null lookup result is cached, so an id with no data is looked up again on every
	/// access.
	/// </summary>
	public IProtoItem ProtoItem {
		get {
			if (_cachedProtoItem == null) {
				_cachedProtoItem = PelneVexDatabase.GetDataByTypeAndId<IProtoItem> (ItemId);
			}
			return _cachedProtoItem;
		}
	}

	public ILocalizerToken NameToken {
		get {
			if(ProtoItem == null)
				return null;
			return (ProtoItem as ProtoData).GetItemNameToken (Quantity);
		}
	}


	public virtual BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary blob = new BlobSaveDictionary ();
		blob.Add (PERSISTENCE_ITEM_KEY, ItemId);
        blob.Add(PERSISTENCE_QTY_KEY, Quantity);
		return blob;
	}

	public virtual void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
        // Missing keys give an empty id and a quantity of 0.
        ItemId = membersAndValues.GetOrDefault(PERSISTENCE_ITEM_KEY, string.Empty);
        Quantity = membersAndValues.GetOrDefault(PERSISTENCE_QTY_KEY, 0);
	}

	/// <summary>
	/// The type checks run in this order and the first match wins. Each reward built here has
	/// quantity 1. Loot tables and unmatched ids give null.
	/// </summary>
	public static BaseReward CreateRewardFromProtoId(string id) {
		ProtoData data = PelneVexDatabase.GetDataByTypeAndId<ProtoData>(id);

        if(data is ProtoInventoryItem) {
		    return new ItemReward (id, 1, 0);
		}
		else if(data is ProtoBoost) {
			return new BoostReward (id, 1);
		}
		else if(data is ProtoLootTable) {
			string debugString = "BaseReward.CreateRewardFromProtoId id=" + id + " is ProtoLootTable; LootTableManager etc. should have recursively rolled that";
			SVDebugLog.SplunkLog(debugString,string.Empty,string.Empty);
		}
		else if(data is ProtoHero) {
			return new HeroReward (id, 1);
		}
		else if(data is IProtoMarketItem) {
			return new MarketItemReward (id, 1);
		}
		
		return null;
	}

	public static BaseReward CreateRewardFromSaveData(Dictionary<string, object> membersAndValues) {
        string itemId = membersAndValues.GetOrDefault(PERSISTENCE_ITEM_KEY, string.Empty);

        if (!string.IsNullOrEmpty(itemId))
        {
            var reward = CreateRewardFromProtoId(itemId);
            if (reward != null)
            {
                // This overwrites the default quantity of 1 with the saved one, so a saved qty of
                // 3 gives a reward of 3.
                reward.RestoreFromBlobData(membersAndValues);
            }
            return reward;
        }

        return null;
    }
}
