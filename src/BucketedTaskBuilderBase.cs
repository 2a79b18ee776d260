/*
 * Splits the item pool into named buckets, picks one bucket, and hands only that subset to the
 * inner builder. Subclasses decide which bucket a source belongs to and how a bucket is chosen.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class BucketedTaskBuilderBase : AbstractTaskBuilderDecorator
{
    protected SODictionary<OrderItemSourcePool> _itemPoolBuckets;

    protected abstract string GetBucketForSource(ProtoOrderItemSource source);
    protected abstract string ChooseBucket(ICollection<string> validBuckets);

    public BucketedTaskBuilderBase(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) :
        base(builderData, internalBuilder)
    {
    }

    public override OrderTask BuildTask(OrderItemSourcePool itemPool)
    {
        // The pool is grouped by the id GetBucketForSource returns, and the chosen subset becomes
        // the whole pool that the inner builder sees.
        _itemPoolBuckets = itemPool.GetBucketedSubsets(GetBucketForSource);

        string bucketedId = ChooseBucket(_itemPoolBuckets.Keys);

        // ChooseBucket can return an id that is not among the keys, such as an empty string when
        // no buckets exist; the method then yields no task.
        if (!_itemPoolBuckets.ContainsKey(bucketedId))
        {
            // This is a failsafe, but this is not expected to happen with the game as designed.
            return null;
        }

        OrderItemSourcePool chosenSource = _itemPoolBuckets[bucketedId];

        return _internalBuilder.BuildTask(chosenSource);
    }
}
