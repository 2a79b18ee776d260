/*
 * Steers tasks toward newer content by sorting sources into locked, unpurchased and recently
 * unlocked buckets. It then picks one bucket by configured weight.
 */
using System.Collections.Generic;

using UnityEngine;

public class NewContentTaskBuilder : BucketedTaskBuilderBase
{
    private const string RECENT_BUCKET_ID = "recent";
    private const string LOCKED_BUCKET_ID = "locked";
    private const string UNPURCHASED_BUCKET_ID = "unpurchased";

    public NewContentTaskBuilder(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) :
        base(builderData, internalBuilder)
    {
    }

    /// <summary>
    /// The checks run in order: locked, then unpurchased producer, then recent; a source that
    /// matches none gets null. For example, at player level 10 with 2 levels ahead, locked items
    /// unlocking by level 12 go to the locked bucket, and later ones get null. With 3 levels
    /// behind, unlocked and purchased items count as recent when they unlock above level 7.
    /// </summary>
    protected override string GetBucketForSource(ProtoOrderItemSource source)
    {
        string bucketId = null;

        int playerLevel = SVLevelManager.Instance.Level;
        ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);

        if (item.locked())
        {
            if (item.levelUnlock <= playerLevel + _builderData.lockedNumLevelsAhead)
            {
                bucketId = LOCKED_BUCKET_ID;
            }
        }
        else if(!HasPurchasedProducer(source, item))
        {
            bucketId = UNPURCHASED_BUCKET_ID;
        }
        else if (item.levelUnlock > playerLevel - _builderData.recentNumLevelsBehind)
        {
            bucketId = RECENT_BUCKET_ID;
        }

        return bucketId;
    }

    /// <summary>
    /// Source types not listed, such as crop, count as having a producer.
    /// </summary>
    public static bool HasPurchasedProducer(ProtoOrderItemSource source, ProtoInventoryItem item)
    {
        bool hasProducer = true;
        
        switch(source.type)
        {
            case OrderItemSourceType.craft:
            case OrderItemSourceType.poiCraft:
                hasProducer = item.CanCraft();
                break;
            case OrderItemSourceType.animal:
            case OrderItemSourceType.tree:
                hasProducer = item.CanProduce();
                break;
            case OrderItemSourceType.poi:
                hasProducer = item.HasExpansion();
                break;
            default:
                break;
        }
        
        return hasProducer;
    }

    /// <summary>
    /// Ids are copied into parallel arrays so the weighted random index maps back to an id. With no
    /// buckets it returns string.Empty, which GetBucketForSource never produces, so the base class
    /// returns null.
    /// </summary>
    protected override string ChooseBucket(ICollection<string> validBuckets)
    {
        string bucketId = string.Empty;
        int bucketCount = validBuckets.Count;
        if (bucketCount > 0)
        {
            int[] bucketWeights = new int[bucketCount];
            string[] bucketIds = new string[bucketCount];
            int index = 0;
            foreach (string id in validBuckets)
            {
                bucketWeights[index] = GetBucketWeight(id);
                bucketIds[index] = id;
                ++index;
            }
            bucketId = bucketIds[OrderboardHelpers.GetRandomWeightedIndexFromArray(bucketWeights, -1)];
        }

        return bucketId;
    }

    /// <summary>
    /// Unrecognized ids get weight 0.
    /// </summary>
    private int GetBucketWeight(string bucketId)
    {
        switch (bucketId)
        {
            case LOCKED_BUCKET_ID:
                return _builderData.lockedItemWeight;
            case UNPURCHASED_BUCKET_ID:
                return _builderData.unpurchasedItemWeight;
            case RECENT_BUCKET_ID:
                return _builderData.recentItemWeight;
            default:
                return 0;
        }
    }

    /// <summary>
    /// The decorator is applied when any of the three bucket weights is positive.
    /// </summary>
    public static bool IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
    {
        return (data.lockedItemWeight > 0 ||
                data.recentItemWeight > 0 ||
                data.unpurchasedItemWeight > 0);
    }
}
