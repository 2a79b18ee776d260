/*
 * Builds one guide card per hero: it marks the card collected if HeroManager already has the hero,
 * shows icon and name from the hero proto, and lists up to MaxItems drop items. GetItemDrops reads
 * the ruin's loot table, switching to the table of the highest mastery level. It gathers drops for
 * this hero and shared drops, merging repeats by summing their rates. The comparer then orders
 * them by rate, highest first, then by item id.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectibleAnimalsGuideCard : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Name;
    public UIGrid Grid;
    public GameObject ItemPrefab;
    public GameObject CollectedGroup;

    /// <summary>
    /// Cap on item rows; because the list is sorted first, the highest rates are the ones kept.
    /// </summary>
    public int MaxItems = 3;

    public void Setup(string hero, string poi)
    {
        CollectedGroup.SetActive(HeroManager.Instance.GetHero(hero) != null);   // already collected animal
        ProtoHero protoHero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(hero);
        if (protoHero != null)
        {
            Icon.SetSprite(protoHero.marketIcon);
            Name.text = protoHero.GetItemName();
        }
        List<DropRate> itemDrops = GetItemDrops(hero, poi);
        itemDrops.Sort(new DropRateComparer());
        if (Grid != null)
        {
            int count = 0;
            foreach (var i in itemDrops)
            {
                if (count >= MaxItems) break;
                SpriteAndLabel itemSpriteAndLabel = NGUITools.AddChild(Grid.gameObject, ItemPrefab).GetComponent<SpriteAndLabel>();
                ProtoInventoryItem protoInventoryItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(i.Item);
                if (protoInventoryItem != null)
                {
                    itemSpriteAndLabel.Setup(protoInventoryItem.Icon, protoInventoryItem.GetItemName());
                }
                ++count;
            }
        }
    }

    // Sort by item rate
    public class DropRateComparer : IComparer<DropRate>
    {
        public int Compare(DropRate lhs, DropRate rhs)
        {
            var lPair = lhs;
            var rPair = rhs;
            if (lPair == null || rPair == null)
                throw new System.Exception("Pair is not compatible in DropRateComparer.CompareTo");

            // Comparing rhs against lhs reverses the order, so rates 0.2 and 0.5 put the 0.5 item
            // first; equal rates fall back to ascending item id, so ties get a fixed order.
            int result = rPair.Rate.CompareTo(lPair.Rate);
            if (result == 0)
            {
                result = lPair.Item.CompareTo(rPair.Item);
            }
            return result;
        }
    }

    private List<DropRate> GetItemDrops(string hero, string poi)
    {
        List<DropRate> result = new List<DropRate>();

        // read item drops from POI loot table
        ProtoRuin ruinProto = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(poi);
        if (ruinProto != null)
        {
            var lootTableId = ruinProto.lootTableId;

            // Starts at 0 with the ruin's base table, so a mastery entry replaces it only with a
            // level above 0; the highest level wins, and on equal levels the first one seen is
            // kept.
            int masteryLevel = 0;
            foreach (var pml in ruinProto.masteryLevels)
            {
                if (pml != null && pml.masteryLevel > masteryLevel)
                {
                    masteryLevel = pml.masteryLevel;
                    lootTableId = pml.lootTableId;
                }
            }
            ProtoLootTable lootTableProto = PelneVexDatabase.GetDataByTypeAndId<ProtoLootTable>(lootTableId);
            foreach (ProtoHeroLootInfo heroLoot in lootTableProto.heroDrops)
            {
                if (heroLoot != null)
                {
                    // An empty hero marks a drop shared by every hero.
                    if (heroLoot.hero == hero || heroLoot.hero == string.Empty)
                    {
                        // Leaves out xp drops, entries whose filter gives false (true is passed as
                        // its default), and entries not flagged for the UI.
                        if (heroLoot.item != "xp" &&
                            heroLoot.filterExpression.EvaluateOrDefault(true) &&
                            heroLoot.showInUI)
                        {
                            float rate = heroLoot.dropRate;
                            DropRate dropRate = new DropRate(heroLoot.item, rate);
                            // IndexOf uses DropRate equality to find an earlier entry for this
                            // item; when one is found its rate grows, so two 0.1 entries give 0.2.
                            int pairIndex = result.IndexOf(dropRate);
                            if (pairIndex >= 0)
                            {
                                result[pairIndex].Rate += rate; // there can be duplicates, sum the rates
                            }
                            else
                            {
                                result.Add(dropRate);
                            }
                        }
                    }
                }
            }
        }

        return result;
    }
}
