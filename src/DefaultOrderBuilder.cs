/*
 * Builds an order from a pool of item sources according to a schema. The pool is pre-filtered for
 * level and type limits, a task count is rolled, and each task is made by the schema's task
 * builder for that position, working on a copy of the pool. After each task except the last, the
 * chosen item updates the per-type allowances and the last-item and last-craft state, and the
 * shared pool is refiltered so later tasks cannot repeat it or clash with it. Zero-quantity tasks
 * are then dropped and rewards are computed from the rest, and an empty result at any of these
 * stages yields a null order.
 */
using System;
using System.Collections.Generic;

public class DefaultOrderBuilder : AbstractOrderBuilder
{
	/// <summary>
	/// Item id of the last chosen task; CanStillIncludeSource drops any source with this id.
	/// </summary>
	private string _mostRecentItemId;

	/// <summary>
	/// Last crafted item, recorded only when the schema disallows nested crafts; later craft
	/// sources that are an ingredient of it, or use it as one, are filtered out.
	/// </summary>
	private ProtoInventoryItem _mostRecentCraftItem;

	/// <summary>
	/// Producer (source1) of the last crafted item, recorded only when crafts from the same source
	/// are disallowed; later craft sources with the same producer are filtered out.
	/// </summary>
	private string _mostRecentCraftItemProducer;

	/// <summary>
	/// Shared allowance for animal, crop and tree tasks combined; each counted pick of those types
	/// lowers it, and at zero all three types are excluded.
	/// </summary>
	private int _allowedMills;

	/// <summary>
	/// These allowances are seeded from the schema maxima in ResetBuilder. A type is refused only
	/// when its counter is exactly zero, so a maximum of zero excludes the type from the start.
	/// </summary>
	private int _allowedCrops;

	private int _allowedTrees;

	private int _allowedAnimals;

	private int _allowedCrafts;

	private int _allowedPoi;

	/// <summary>
	/// Builder made from the highest schema entry reached so far; it is reused for any index past
	/// the end of the schema's taskBuilders, so extra tasks repeat that builder.
	/// </summary>
	protected AbstractOrderTaskBuilder _cachedLastTaskBuilder;

	public DefaultOrderBuilder(ProtoOrderSchema schema)
		: base(schema)
	{
	}

	protected override void ResetBuilder()
	{
		_mostRecentItemId = string.Empty;
		_allowedMills = _schema.maxNumMillTasks;
		_allowedCrops = _schema.maxNumCropTasks;
		_allowedTrees = _schema.maxNumTreeTasks;
		_allowedAnimals = _schema.maxNumAnimalTasks;
		_allowedCrafts = _schema.maxNumCraftTasks;
		_allowedPoi = _schema.maxNumPoiTasks;
		_cachedLastTaskBuilder = null;
	}

	public override Order BuildOrder(OrderItemSourcePool itemPool)
	{
		ResetBuilder();
		// Filtering changes the caller's pool in place, so these exclusions remain in it after the
		// build.
		itemPool.FilterItems(PreFilterItemSource);
		int numTasks = RollForTaskNum();
		List<OrderTask> tasks = BuildDefaultTasks(itemPool, numTasks);
		if (tasks == null || tasks.Count == 0)
		{
			return null;
		}
		// Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
		for (int i = tasks.Count - 1; i >= 0; i--)
		{
			OrderTask orderTask = tasks[i];
			if (orderTask.Quantity == 0)
			{
				tasks.RemoveAt(i);
			}
		}
		if (tasks.Count == 0)
		{
			return null;
		}
		List<ItemReward> rewards = GetRewards(tasks);
		if (rewards == null || rewards.Count == 0)
		{
			return null;
		}
		Order order = new Order(tasks, rewards, _schema.id, _schema.rushedTimeSeconds);
		TryRandomizeOrderTasks(order);
		return order;
	}

	/// <summary>
	/// With weights, entry i is the weight for i+1 tasks, and a positive maxTaskOverride shorter
	/// than the array truncates it; for example, weights {5,3,2} with override 2 keep {5,3}, giving
	/// 1 or 2 tasks. Without weights, a count is drawn inclusively from numTasksRange.
	/// </summary>
	protected int RollForTaskNum()
	{
		int result = 1;
		if (_schema.numTasksWeights != null && _schema.numTasksWeights.Length > 0)
		{
			int[] weights = _schema.numTasksWeights;
			if (_schema.maxTaskOverride > 0 && _schema.numTasksWeights.Length > _schema.maxTaskOverride)
			{
				weights = new int[_schema.maxTaskOverride];
				for (int i = 0; i < weights.Length; i++)
				{
					weights[i] = _schema.numTasksWeights[i];
				}
			}
			result = OrderboardHelpers.GetRandomWeightedIndexFromArray(weights, -1) + 1;
		}
		else
		{
			Range<int> numTasksRange = new Range<int>(_schema.numTasksRange);
			// In this branch the override clamps the range only for schemas with rushedTimeSeconds
			// of zero or less, whereas the weighted branch applies it regardless.
			if (_schema.maxTaskOverride > 0 && _schema.rushedTimeSeconds <= 0)
			{
				numTasksRange.ClampDownMax(_schema.maxTaskOverride);
			}
			result = RangeUtil.GetRandomInclusive(numTasksRange);
		}
		return result;
	}

	/// <summary>
	/// Each builder gets a fresh clone so its own filtering leaves the shared pool alone. When a
	/// builder returns null and the schema does not fail on that, the same slot is retried with the
	/// next schema builder by advancing skippedBuilders. Once the schema builders run out, the slot
	/// is dropped, so fewer than numTasks tasks can be returned; for example, with 3 builders and 2
	/// tasks, a null from builder 0 makes slot 0 use builder 1 and slot 1 use builder 2.
	/// </summary>
	protected List<OrderTask> BuildDefaultTasks(OrderItemSourcePool itemPool, int numTasks)
	{
		List<OrderTask> tasks = new List<OrderTask>(numTasks);
		int skippedBuilders = 0;
		for (int i = 0; i < numTasks; i++)
		{
			AbstractOrderTaskBuilder taskBuilderForIndex = GetTaskBuilderForIndex(i + skippedBuilders);
			OrderTask orderTask = BuildTask(taskBuilderForIndex, itemPool.Clone());
			if (orderTask == null)
			{
				if (_schema.shouldFailOnNullTask)
				{
					return null;
				}
				if (i + skippedBuilders < _schema.taskBuilders.Length)
				{
					i--;
					skippedBuilders++;
				}
				continue;
			}
			// State and refiltering are skipped after the last task because no later task reads
			// them.
			if (i < numTasks - 1)
			{
				// Reads the chosen source from the shared pool, whose dictionary indexer throws if
				// the id is absent.
				AddChosenItemToState(itemPool.GetItemSource(orderTask.ItemId), orderTask.Quantity, taskBuilderForIndex.ShouldCountAgainstSystemLimits);
				itemPool.FilterItems(CanStillIncludeSource);
			}
			tasks.Add(orderTask);
		}
		return tasks;
	}

	/// <summary>
	/// A new calculator is created from the schema's reward data on each call; if none can be made
	/// the result is null, which BuildOrder treats as no order.
	/// </summary>
	protected List<ItemReward> GetRewards(List<OrderTask> tasks)
	{
		List<ItemReward> result = null;
		AbstractRewardCalculator abstractRewardCalculator = AbstractRewardCalculator.InitializeRewardCalculatorFromData(_schema.rewardCalculator);
		if (abstractRewardCalculator != null)
		{
			result = abstractRewardCalculator.CalculateReward(tasks);
		}
		return result;
	}

	protected virtual OrderTask BuildTask(AbstractOrderTaskBuilder taskBuilder, OrderItemSourcePool itemPool)
	{
		OrderTask result = null;
		if (taskBuilder != null)
		{
			result = taskBuilder.BuildTask(itemPool);
		}
		return result;
	}

	protected virtual AbstractOrderTaskBuilder GetTaskBuilderForIndex(int index)
	{
		AbstractOrderTaskBuilder result = null;
		if (index >= _schema.taskBuilders.Length)
		{
			result = _cachedLastTaskBuilder;
		}
		else
		{
			result = AbstractOrderTaskBuilder.InitializeTaskBuilderFromData(_schema.taskBuilders[index]);
			_cachedLastTaskBuilder = result;
		}
		return result;
	}

	/// <summary>
	/// Animal, crop and tree picks each use up one shared allowance and one allowance of their own,
	/// and clear the craft state. The craft checks therefore only compare against a craft chosen in
	/// the immediately preceding task. The poi and poiCraft types draw on one allowance.
	/// </summary>
	protected virtual void AddChosenItemToState(ProtoOrderItemSource itemSource, int quantity, bool shouldAffectTypeCounts)
	{
		_mostRecentItemId = itemSource.itemId;
		ProtoInventoryItem itemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(itemSource.itemId);
		switch (itemSource.type)
		{
		case OrderItemSourceType.animal:
			if (shouldAffectTypeCounts)
			{
				_allowedMills--;
				_allowedAnimals--;
			}
			_mostRecentCraftItemProducer = null;
			_mostRecentCraftItem = null;
			break;
		case OrderItemSourceType.crop:
			if (shouldAffectTypeCounts)
			{
				_allowedMills--;
				_allowedCrops--;
			}
			_mostRecentCraftItemProducer = null;
			_mostRecentCraftItem = null;
			break;
		case OrderItemSourceType.tree:
			if (shouldAffectTypeCounts)
			{
				_allowedMills--;
				_allowedTrees--;
			}
			_mostRecentCraftItemProducer = null;
			_mostRecentCraftItem = null;
			break;
		case OrderItemSourceType.craft:
			if (shouldAffectTypeCounts)
			{
				_allowedCrafts--;
			}
			if (!_schema.allowCraftsFromSameSource)
			{
				_mostRecentCraftItemProducer = itemProto.source1;
			}
			if (!_schema.allowNestedCrafts)
			{
				_mostRecentCraftItem = itemProto;
			}
			break;
		case OrderItemSourceType.poiCraft:
			if (shouldAffectTypeCounts)
			{
				_allowedPoi--;
			}
			if (!_schema.allowCraftsFromSameSource)
			{
				_mostRecentCraftItemProducer = itemProto.source1;
			}
			if (!_schema.allowNestedCrafts)
			{
				_mostRecentCraftItem = itemProto;
			}
			break;
		case OrderItemSourceType.poi:
			if (shouldAffectTypeCounts)
			{
				_allowedPoi--;
			}
			_mostRecentCraftItemProducer = null;
			_mostRecentCraftItem = null;
			break;
		}
	}

	/// <summary>
	/// Removes sources whose type allowance is already zero and those hidden until a higher player
	/// level. Unless the schema allows level-locked items, it also removes sources missing from the
	/// database or unlocking above the current level.
	/// </summary>
	protected virtual bool PreFilterItemSource(ProtoOrderItemSource source)
	{
		if (!IsOrderItemTypeAllowed(source.type))
		{
			return false;
		}
		int level = SVLevelManager.Instance.Level;
		if (source.hideUntilLevel > 0 && level < source.hideUntilLevel)
		{
			return false;
		}
		if (!_schema.allowLevelLockedItems)
		{
			ProtoInventoryItem itemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
			if (itemProto == null)
			{
				return false;
			}
			if (itemProto.levelUnlock > level)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Applied after each chosen task. Drops sources of exhausted types and the item just chosen.
	/// For plain craft sources only, it also drops those with the same producer as the last craft,
	/// or linked to it as an ingredient in either direction.
	/// </summary>
	protected virtual bool CanStillIncludeSource(ProtoOrderItemSource source)
	{
		if (!IsOrderItemTypeAllowed(source.type))
		{
			return false;
		}
		if (source.itemId.Equals(_mostRecentItemId))
		{
			return false;
		}
		if (source.type == OrderItemSourceType.craft)
		{
			ProtoInventoryItem itemProto = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
			if (_mostRecentCraftItemProducer != null && itemProto.source1 == _mostRecentCraftItemProducer)
			{
				return false;
			}
			if (_mostRecentCraftItem != null && (itemProto.IsIngredientFor(_mostRecentCraftItem) || _mostRecentCraftItem.IsIngredientFor(itemProto)))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Types outside this switch are always allowed.
	/// </summary>
	private bool IsOrderItemTypeAllowed(OrderItemSourceType type)
	{
		switch (type)
		{
		case OrderItemSourceType.animal:
			if (_allowedMills == 0 || _allowedAnimals == 0)
			{
				return false;
			}
			break;
		case OrderItemSourceType.crop:
			if (_allowedMills == 0 || _allowedCrops == 0)
			{
				return false;
			}
			break;
		case OrderItemSourceType.tree:
			if (_allowedMills == 0 || _allowedTrees == 0)
			{
				return false;
			}
			break;
		case OrderItemSourceType.craft:
			if (_allowedCrafts == 0)
			{
				return false;
			}
			break;
		case OrderItemSourceType.poi:
		case OrderItemSourceType.poiCraft:
			if (_allowedPoi == 0)
			{
				return false;
			}
			break;
		}
		return true;
	}
}
