/*
 * Adds items from an extra loot table to whatever the wrapped calculator returns, when a random
 * roll passes.
 */
using System.Collections.Generic;

using UnityEngine;

public class LootTableRewardDecorator : RewardCalculatorDecoratorBase
{
    public LootTableRewardDecorator(ProtoOrderRewardCalculator calculatorData, AbstractRewardCalculator tailCalculator) :
        base(calculatorData, tailCalculator)
    {
    }
    
    public override List<ItemReward> CalculateReward(List<OrderTask> tasks)
    {
        List<ItemReward> rewardList = _tailCalculator.CalculateReward(tasks);
        
        float randomVal = UnityEngine.Random.value;
        
        // A chance of 0 or less is treated as always rolling. Random.value can equal 1, so a
        // chance of 1 also always passes.
        if(randomVal <= _protoData.lootTableChance || _protoData.lootTableChance <= 0f)
        {
            // This dictionary is filled during the roll and then merged by GetCombinedBoostLoot.
            // Any item id found in the merged result is flagged as boosted.
            Dictionary<Boost, Dictionary<string, int>> activeBoostDictionary = new Dictionary<Boost, Dictionary<string, int>>();
            Dictionary<string, int> additionalLootResults = LootTableManager.Instance.RollDoobers(_protoData.additionalLootTable, activeBoostDictionary);
            
            Dictionary<string, int> combinedBoostLoot = LootTableManager.GetCombinedBoostLoot(activeBoostDictionary);
            
            // Add loot table results to the results list given by the reward calculator.
            foreach(KeyValuePair<string, int> lootPair in additionalLootResults)
            {
                ItemReward additionalItemReward = new ItemReward(lootPair.Key, lootPair.Value);
                additionalItemReward.WasBoosted = combinedBoostLoot.ContainsKey(lootPair.Key);
                
                rewardList.Add(additionalItemReward);
            }
        }
        
        return rewardList;
    }
}
