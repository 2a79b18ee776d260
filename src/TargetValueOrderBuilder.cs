/*
 * Builds an order whose total item value is pushed toward a random target near the schema's target
 * value. Tasks are built on a clone of the pre-filtered pool, so the original still holds every
 * chosen item for later max- and min-quantity lookups. Quantities are then raised one unit at a
 * time, with the cheapest per-unit item first. Growth stops when the target is reached, when tasks
 * hit their cap or would leave the range, or when quantities spread too far apart. Finally each
 * task is raised to its minimum quantity, and zero-quantity tasks are kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetValueOrderBuilder : DefaultOrderBuilder
{
	private const string MAX_TASK_QTY_DEVIATION_SETTING = "TargetValueMaxQuantityDeviation";

	public TargetValueOrderBuilder(ProtoOrderSchema schema)
		: base(schema)
	{
	}

	public override Order BuildOrder(OrderItemSourcePool itemPool)
	{
		ResetBuilder();
		itemPool.FilterItems(PreFilterItemSource);
		int numTasks = RollForTaskNum();
		List<OrderTask> list = BuildDefaultTasks(itemPool.Clone(), numTasks);
		if (list == null || list.Count == 0)
		{
			return null;
		}
		list = ProcessTaskCounts(itemPool, list);
		List<ItemReward> rewards = GetRewards(list);
		if (rewards == null || rewards.Count == 0)
		{
			return null;
		}
		Order order = new Order(list, rewards, _schema.id, _schema.rushedTimeSeconds);
		TryRandomizeOrderTasks(order);
		return order;
	}

	private List<OrderTask> ProcessTaskCounts(OrderItemSourcePool itemPool, List<OrderTask> tasks)
	{
		int minCappedQuantity = int.MaxValue;
		int maxQuantity = 0;
		int totalValue = 0;
		SODictionary<int> maxQuantities = new SODictionary<int>();
		SODictionary<int> valuesPerUnit = new SODictionary<int>();
		List<OrderTask> list = new List<OrderTask>();
		for (int i = 0; i < tasks.Count; i++)
		{
			OrderTask orderTask = tasks[i];
			// A result of -1 or less means no cap, by the same test used below.
			int taskMaxQuantity = itemPool.GetItemSource(orderTask.ItemId).maxQuantityExpression.EvaluateOrDefault(-1);
			maxQuantities.Add(orderTask.ItemId, taskMaxQuantity);
			ProtoInventoryItem dataByTypeAndId = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(orderTask.ItemId);
			totalValue += orderTask.Quantity * dataByTypeAndId.value();
			valuesPerUnit.Add(orderTask.ItemId, dataByTypeAndId.value());
			// Tasks below their cap join the list that can grow; capped ones set the smallest
			// capped quantity.
			if (taskMaxQuantity <= 0 || orderTask.Quantity < taskMaxQuantity)
			{
				list.Add(orderTask);
				if (orderTask.Quantity > maxQuantity)
				{
					maxQuantity = orderTask.Quantity;
				}
			}
			else if (orderTask.Quantity < minCappedQuantity)
			{
				minCappedQuantity = orderTask.Quantity;
			}
		}
		int count = list.Count;
		int maxDeviation = (int)PelneVexDatabase.GetSetting(MAX_TASK_QTY_DEVIATION_SETTING);
		if (count > 0)
		{
			// Grows when no task started capped, or when the largest growable quantity is within
			// maxDeviation of the smallest capped one. For example, with a deviation of 5, a
			// capped task at 4 and a growable one at 8 give 8 − 4 = 4, so growth is allowed.
			if (count == tasks.Count || maxQuantity - minCappedQuantity <= maxDeviation)
			{
				list.Sort(delegate(OrderTask x, OrderTask y)
				{
					return valuesPerUnit[x.ItemId].CompareTo(valuesPerUnit[y.ItemId]);
				});
				int targetValue = _schema.targetValueExpression.EvaluateOrDefault();
				// For example, a target of 100 and a modifier of 0.1 give an offset of 10 and a
				// range of 90..110, from which the actual target is rolled.
				int rangeOffset = Mathf.CeilToInt((float)targetValue * _schema.targetRangeModifier);
				Range<int> targetRange = new Range<int>(targetValue - rangeOffset, targetValue + rangeOffset);
				targetValue = RangeUtil.GetRandomInclusive(targetRange);
				while (totalValue < targetValue)
				{
					for (int j = 0; j < count; j++)
					{
						OrderTask orderTask2 = list[j];
						int taskMaxQuantity = maxQuantities[orderTask2.ItemId];
						if ((taskMaxQuantity <= 0 || orderTask2.Quantity < taskMaxQuantity) && CanAddMoreWithinRange(targetRange, totalValue, valuesPerUnit[orderTask2.ItemId]))
						{
							orderTask2.Quantity++;
							totalValue += valuesPerUnit[orderTask2.ItemId];
							if (orderTask2.Quantity > maxQuantity)
							{
								maxQuantity = orderTask2.Quantity;
							}
						}
						else
						{
							if (orderTask2.Quantity < minCappedQuantity)
							{
								minCappedQuantity = orderTask2.Quantity;
							}
							// A task that can no longer grow leaves the list and its quantity
							// counts as capped from now on.
							list.RemoveAt(j);
							j--;
							count--;
						}
						if (totalValue >= targetValue)
						{
							break;
						}
					}
					if (count == 0)
					{
						break;
					}
					// Stops once the spread between growing and capped quantities exceeds the
					// allowed deviation.
					if (count < tasks.Count && maxQuantity - minCappedQuantity > maxDeviation)
					{
						break;
					}
				}
			}
		}
		// Minimums are applied after growth, so they can push the total past the target.
		for (int k = 0; k < tasks.Count; k++)
		{
			OrderTask orderTask3 = tasks[k];
			int minQuantity = itemPool.GetItemSource(orderTask3.ItemId).minQuantityExpression.EvaluateOrDefault(-1);
			if (minQuantity > 0 && orderTask3.Quantity < minQuantity)
			{
				orderTask3.Quantity = minQuantity;
			}
		}
		return tasks;
	}

	/// <summary>
	/// An increment is allowed while the total is at or below the range minimum, even if it ends
	/// above the maximum. Past the minimum, it is allowed only if the new total stays within the
	/// maximum. For example, with a range of 90..110, a total of 105 and a unit value of 10, the
	/// new total 115 is refused.
	/// </summary>
	private bool CanAddMoreWithinRange(Range<int> targetRange, int baseValue, int valueToAdd)
	{
		return baseValue <= targetRange.Min || baseValue + valueToAdd <= targetRange.Max;
	}
}
