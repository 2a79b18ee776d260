#!/usr/bin/env python3
"""Writes Resources/ProtoDB/ProtoDB.bytes, the game data GameProtoDatabase loads at start.

The file is a ProtoDatabase in protobuf's wire format, laid out as protobuf-net lays out the
game's [ProtoContract] classes and as PelneVexSerializer2 reads them back: field 1 of the
database repeats one message per entry, {1: id, 2: the ProtoData message}; in the ProtoData
message the field number of the entry's kind ([ProtoInclude]/[ProtoDerivedFromData] on the class)
holds the entry's own message, whose fields are the class's [ProtoMember] numbers. A subtype's
message comes first in its base's message (ProtoMarketItem 1001 > ProtoMerchant 206).
Expressions are ProtoExpression messages, field 1 repeating the tokens (see ProtoExpression).

    python3 tools/make_protodb.py            (from the project root)
"""
import os
import struct

# --- protobuf wire format -------------------------------------------------------------------

def varint(n):
    n &= (1 << 64) - 1          # negative int32 values go out as ten-byte two's complement
    out = bytearray()
    while True:
        b = n & 0x7F
        n >>= 7
        if n:
            out.append(b | 0x80)
        else:
            out.append(b)
            return bytes(out)

def key(field, wire):
    return varint((field << 3) | wire)

def msg(*fields):
    """A message from (number, value) pairs; None values are left out, lists repeat the field."""
    out = bytearray()
    for number, value in fields:
        for v in (value if isinstance(value, list) else [value]):
            if v is None:
                continue
            if isinstance(v, bool):
                out += key(number, 0) + varint(int(v))
            elif isinstance(v, int):
                out += key(number, 0) + varint(v)
            elif isinstance(v, float):
                out += key(number, 5) + struct.pack('<f', v)
            elif isinstance(v, str):
                data = v.encode('utf-8')
                out += key(number, 2) + varint(len(data)) + data
            elif isinstance(v, (bytes, bytearray)):
                out += key(number, 2) + varint(len(v)) + bytes(v)
            else:
                raise TypeError(v)
    return bytes(out)

def expr(*tokens):
    """ProtoExpression: 1 rpnStream."""
    return msg((1, list(tokens)))

def pair(k, v):
    """KeyValuePair<string, int>: 1 key, 2 value."""
    return msg((1, k), (2, v))

# --- entry kinds: the number each kind has under ProtoData, and its fields ---------------------

def setting(value=None, expression=None):
    """ProtoSetting (113): 2 stringValue, 3 expressionValue."""
    return msg((113, msg((2, value), (3, expression))))

def item(icon, sell_price=0, show_in_barn=False, show_in_silo=False, level_unlock=None, seafaring=(), hard_cash_price=0):
    """ProtoInventoryItem (110): 15 icon, 9 levelUnlock, 16 showInBarn, 17 showInSilo, 24 sellPrice,
    25 hardCashPrice (a unit's price in cash, what a buy-through pays), and what the seafarer trades
    it within (see trade)."""
    return msg((110, msg((15, icon), (9, level_unlock), (16, show_in_barn or None), (17, show_in_silo or None), (24, sell_price or None),
                         (25, hard_cash_price or None), *trade(seafaring))))

def trade(seafaring):
    """A good's seafaring fields (ProtoInventoryItem): 32 minSeafaringAmount, 33 maxSeafaringAmount,
    56 minSeafaringPrice, 57 maxSeafaringPrice (a unit's price)."""
    return list(zip((32, 33, 56, 57), seafaring))

def level(number, xp, crate_size=None):
    """ProtoLevel (111): 2 level, 3 xpRequirement, 7 crateSize."""
    return msg((111, msg((2, number), (3, xp), (7, crate_size))))

def crop(level_unlock, prefab, icon, loot_table, loot_item, wait_time, cost_type, cost_amount):
    """ProtoCrop (133): 2 levelUnlock, 3 prefab, 4 icon, 5 lootTableId, 6 lootItem, 8 waitTime,
    9 costType, 10 costAmount."""
    return msg((133, msg((2, level_unlock), (3, prefab), (4, icon), (5, loot_table), (6, loot_item),
                         (8, wait_time), (9, cost_type), (10, cost_amount))))

def building(prefab, level_unlock, construction_seconds, open_expression=None):
    """ProtoBuilding (218): 2 prefab, 8 levelUnlock, 3 constructionTimeSeconds, 9 openExpression."""
    return msg((218, msg((2, prefab), (8, level_unlock), (3, construction_seconds), (9, open_expression))))

def market(subtype, market_icon, costs, level_unlock, show_in_market=True, priority=None, sell_price=None, group=None,
           category=None):
    """ProtoMarketItem (1001): the subtype's message first, then 102 marketIcon, 103 purchaseCosts,
    104 levelUnlock, 105 showInMarket, 108 marketPriority, 110 groupName, 114 sellPrice,
    116 marketCategory (the market tab it shows on)."""
    return msg((1001, subtype + msg((102, market_icon), (103, [pair(k, v) for k, v in costs]),
                                    (104, level_unlock), (105, show_in_market), (108, priority), (110, group),
                                    (114, sell_price), (116, category))))

# MarketCategory (src/MarketCategory.cs): the market's tabs
MARKET_BUILDINGS, MARKET_DECORATION, MARKET_SPECIAL = 3, 4, 8

def decoration(icon, prefab):
    """ProtoDecoration (202 under ProtoMarketItem): 2 icon, 3 prefab."""
    return msg((202, msg((2, icon), (3, prefab))))

def merchant(prefab, icon, min_offers, max_offers, offer_wait, active_seconds, wait_seconds, sources):
    """ProtoMerchant (206 under ProtoMarketItem): 17 prefab, 19 icon, 34 maxOffers, 35 minOffers,
    36 offerWaitSeconds, 38 activeSeconds, 39 waitSeconds, 46 sources (ProtoMerchantSource:
    1 merchantId, 2 itemId, 3 chance, 4 maxSlots)."""
    return msg((206, msg((17, prefab), (19, icon), (34, max_offers), (35, min_offers), (36, offer_wait),
                         (38, active_seconds), (39, wait_seconds),
                         (46, [msg((1, m), (2, i), (3, c), (4, s)) for m, i, c, s in sources]))))

def mill(prefab, icon, recipes):
    """ProtoMill (204 under ProtoMarketItem): 2 recipeList (ProtoMillRecipe: 1 costs, 2 waitTime,
    3 lootTableId, 4 lootItem, 5 levelUnlock), 17 prefab, 19 icon."""
    return msg((204, msg((2, [msg((1, [pair(k, v) for k, v in costs]), (2, wait), (3, table), (4, loot), (5, unlock))
                              for costs, wait, table, loot, unlock in recipes]),
                         (17, prefab), (19, icon))))

def workshop(prefab, name, icon, starting_level, free_slots):
    """ProtoWorkshop (210 under ProtoMarketItem): 17 prefab, 18 name, 19 icon, 46 startingLevel,
    48 freeSlots."""
    return msg((210, msg((17, prefab), (18, name), (19, icon), (46, starting_level), (48, free_slots))))

# FarmStorageType (src/FarmStorageType.cs, counted from 0)
BARN, SILO = 0, 1

def storage_level(number, total_items, costs, storage_type):
    """ProtoStorageLevel (211): 2 level, 3 totalItems, 4 upgrade costs, 5 type."""
    return msg((211, msg((2, number), (3, total_items), (4, [pair(k, v) for k, v in costs]), (5, storage_type))))

# BoostModifierType.GrowTime (src/BoostModifierType.cs: Invalid is -1, EventPoints 0, ...)
GROW_TIME = 5

def boost(type_id, icon, currency, price, duration, mods, prefabs=None):
    """ProtoBoost (242 under ProtoMarketItem): 2 typeID, 3 icon, 4 prefabs (what it shows on the
    farm while it runs), 5 currency, 6 price, 7 duration,
    10 mods (ProtoBoostModifier: the modifier kind's message first, BoostModGrowTime 784 with
    8 itemId; then 1 id, 2 boostId, 3 type, 4 amount)."""
    return msg((242, msg((2, type_id), (3, icon), (4, prefabs), (5, currency), (6, price), (7, duration),
                         (10, [msg((784, msg((8, item_id))), (1, mod_id), (2, boost_id), (3, GROW_TIME), (4, amount))
                               for mod_id, boost_id, item_id, amount in mods]))))

# MotdCardType.RateThisGame, BonoCollection (src/MotdCardType.cs, counted from 0)
RATE_THIS_GAME = 3
BONO_COLLECTION = 30
# MotdCardType.GenericIntro (the daily drip's card)
GENERIC_INTRO = 42

def motd(prefab, card_type, level_requirement, cooldown_seconds, requirements=None):
    """ProtoMotd (216): 4 levelRequirement, 5 customRequirements, 6 prefab, 7 cooldownSeconds,
    10 cardType."""
    return msg((216, msg((4, level_requirement), (5, requirements), (6, prefab), (7, cooldown_seconds), (10, card_type))))

def fixed_drop(item_id, amount, show_in_ui=False):
    """ProtoFixedLootInfo: 1 item, 2 amount, 3 showInUI (the drop told in the UI, as a mill's recipe
    tells what it makes)."""
    return msg((1, item_id), (2, amount), (3, True if show_in_ui else None))

def random_drop(item_id, amount, drop_rate):
    """ProtoRandomLootInfo: its message nests in ProtoBaseRandomLootInfo's (411), which nests in
    ProtoFixedLootInfo's (401); 11 dropRate is the middle level's, 1 item and 2 amount the top's."""
    return msg((401, msg((411, b''), (11, drop_rate))), (1, item_id), (2, amount))

def loot_table(fixed, random):
    """ProtoLootTable (201): 2 fixedDrops, 3 randomDrops."""
    return msg((201, msg((2, fixed), (3, random))))

# QuestTaskType.ResourceChanged (src/QuestTypes.cs, counted from 0)
RESOURCE_CHANGED = 10

def quest(quest_line, tasks, auto_start=True, requirements=None, giver='granny', on_complete_actions=()):
    """ProtoQuest (115): 2 visible, 3 requirements, 5 questLine, 12 tasks (ProtoQuestTask: 1 id,
    2 quest, 3 type, 5 param, 6 amount), 25 giverName (the quest log and the quest dialogs look the
    giver up), 26 autoStart, 29 onCompleteActions
    (PelneVexAction: 1 actionType, 4 param1, 5 param2)."""
    return msg((115, msg((2, True), (3, requirements), (5, quest_line),
                         (12, [msg((1, t), (2, q), (3, kind), (5, p), (6, a)) for t, q, kind, p, a in tasks]),
                         (25, giver), (26, auto_start),
                         (29, [msg((1, kind), (4, p1), (5, p2)) for kind, p1, p2 in on_complete_actions]))))

# OrderItemSourceType.crop (src/Orderboard.cs, counted from 0)
SOURCE_CROP = 4

def orderboard(item_sources, reward_multiplier, slots_expression, schema_ids=()):
    """ProtoOrderboard (253): 2 defaultItemSources (ProtoOrderItemSource: 1 itemId, 2 type,
    4 chooseWeight: 1 each, an order builder picks none of weight 0), 3 orderSchemaSources
    (ProtoOrderSchemaSource: 1 schemaId), 4 rewardMultiplier, 24 numOrderSlotsExpression."""
    return msg((253, msg((2, [msg((1, i), (2, t), (4, expr('1'))) for i, t in item_sources]), (3, [msg((1, i)) for i in schema_ids]),
                         (4, reward_multiplier), (24, slots_expression))))

def eos_experiment(default_value, variants=None):
    """ProtoEosExperiment (131), its variants asked of the server by EosManager: 2 defaultValue (a
    variant's name, "Variant1"), 3 variants (their names, comma-separated)."""
    return msg((131, msg((2, default_value), (3, variants))))

def event_v2(start, end, level_unlock):
    """ProtoEventV2 (237): 2 state (Live = 0), 3 startTimestamp, 4 endTimestamp, 6 levelUnlock."""
    return msg((237, msg((2, 0), (3, start), (4, end), (6, level_unlock))))

def workshop_level(limit, costs):
    """ProtoWorkshopLevel (226): 2 limit, 3 upgradeCosts."""
    return msg((226, msg((2, limit), (3, [pair(k, v) for k, v in costs]))))

def forageable(icon, sell_price, seafaring):
    """ProtoInventoryItem (110) kept in the barn that a forager can search for (worth its
    maxSeafaringPrice): 15 icon, 16 showInBarn, 24 sellPrice, the seafaring fields (see trade)."""
    return msg((110, msg((15, icon), (16, True), (24, sell_price), *trade(seafaring))))

def hirable_forager(hire_key, trial_key, rehire_key, cooldown, discount_pct, level_lock, notif_key, loot_options,
                    blacklisted=()):
    """ProtoHirableForager (255): 2 hireOptionsGameSettingsKey, 3 trialDurationsGameSettingsKey,
    4 rehireDiscountGameSettingsKey, 5 cooldownDuration, 6 lootPriceDiscountPct, 9 levelLock,
    10 blacklistedParts (items never searched for), 21 cooldownDoneLocalNotifKey, 22 lootOptions
    (Range: 1 min, 2 max)."""
    return msg((255, msg((2, hire_key), (3, trial_key), (4, rehire_key), (5, cooldown), (6, discount_pct),
                         (9, level_lock), (10, list(blacklisted)), (21, notif_key),
                         (22, [msg((1, lo), (2, hi)) for lo, hi in loot_options]))))

def critter(loot_table, habitat_level_required, photo_item):
    """ProtoCritter (269): 7 lootTableId, 9 habitatLevelRequired, 10 photoItem (the critter center
    maps each photo to its critter)."""
    return msg((269, msg((7, loot_table), (9, habitat_level_required), (10, photo_item))))

def critter_habitat(icon, xp_item, level_xps, feeds):
    """ProtoCritterHabitat (268): 2 feeds (map of feed item id to ProtoCritterHabitatFeed: 1 waitTime,
    2 critterWeightExpressions, a map of critter id to expression), 3 icon, 4 xpItem, 5 levels
    (ProtoCritterHabitatLevel: 1 xp)."""
    return msg((268, msg((2, [msg((1, feed_id), (2, msg((1, wait), (2, [msg((1, c), (2, w)) for c, w in weights]))))
                              for feed_id, wait, weights in feeds]),
                         (3, icon), (4, xp_item), (5, [msg((1, xp)) for xp in level_xps]))))

def ui_manager_data(prefab_from_component, dialog_prefabs=None):
    """ProtoUIManagerData (120): 3 dialogPrefabs (the dialogs opened by name: the prefab path ends
    with the name), 5 prefabNameFromComponentType (map entries: 1 key, 2 value)."""
    return msg((120, msg((3, dialog_prefabs or []), (5, [msg((1, k), (2, v)) for k, v in prefab_from_component]))))

def ui_dialog_list(dialog_prefabs):
    """ProtoUIManagerData (120): 3 dialogPrefabs (opened by name: the path's end)."""
    return msg((120, msg((3, list(dialog_prefabs)))))

def hero(icon, prefab, visual, visual_ui=None, hero_house=None, costs=(), card=None):
    """ProtoHero (205 under ProtoMarketItem): 2 icon, 3 prefab, 35 heroHouse (the house it lives in),
    37 visual (the figure's prefab), 38 visualUI (the figure's prefab in the interface, where a
    dialog shows it). With costs it is sold on the market's special items with its own card (the
    market item's 121 overrideMarketPrefab), one at most (109 maxInstances)."""
    return market(msg((205, msg((2, icon), (3, prefab), (35, hero_house), (37, visual), (38, visual_ui))))
                  + msg((121, card), (109, 1 if costs else None)),
                  icon if costs else None, list(costs), 1, show_in_market=bool(costs),
                  category=MARKET_SPECIAL if costs else None)

def ruin(loot_table, seconds, ruin_type, level_unlock, mastery_levels=(), prefab=None):
    """ProtoRuin (209 under ProtoMarketItem): 2 lootTableId, 3 prefab, 11 timeRequiredForCompletionSeconds,
    13 numHeroSlots, 51 ruinType (0 farm scene, 1 prized animal), 52 masteryLevels
    (ProtoMasteryLevel: 1 masteryLevel, 2 masteryPointsRequirement), 104 levelUnlock; no entry costs
    (5, 7, 9 entryCostItem1-3 empty)."""
    return market(msg((209, msg((2, loot_table), (3, prefab), (5, ''), (7, ''), (9, ''), (11, seconds), (13, 2),
                                (51, ruin_type or None),
                                (52, [msg((1, lvl), (2, points)) for lvl, points in mastery_levels])))),
                  None, [], level_unlock, show_in_market=False)

def achievement(group, sequence, progress, loot, level_unlock=1, icon=None, reward_item=None, steps=None, alt_loot=None):
    """ProtoAchievement (125): 2 progress, 6 loot, 8 icon, 9 rewardItem, 10 steps, 11 levelUnlock,
    12 group, 13 sequence, 14 altLoot (the loot of the achievements experiment's variant 3)."""
    return msg((125, msg((2, progress), (6, loot), (8, icon), (9, reward_item), (10, steps), (11, level_unlock),
                         (12, group), (13, sequence), (14, alt_loot))))

def dynamic_quest_task(categories, kind, param, amount_base, amount_multiplier=None, amount_cap=None):
    """ProtoDynamicQuestTask (257): 2 categories, 3 type, 8 param, 14 amountBaseExpression,
    19 amountMultiplierExpression, 20 amountCapExpression."""
    return msg((257, msg((2, categories), (3, kind), (8, param), (14, amount_base),
                         (19, amount_multiplier), (20, amount_cap))))

def dynamic_quest_series(quests, active_seconds, history_settings, task_sources, tuning_prefix, giver=None):
    """ProtoDynamicQuestSeries (256): 2 questDefinitions (ProtoDynamicQuest: 1 questId,
    2 giverName, 4 rewardLootTableId, 16 rewardIsLootTable), 3 activeSeconds, the settings of 5 its
    quest and 6 task history lengths and 7 its recent content's level range, 11 specificTaskSources
    (ProtoDynamicQuestTaskSource: 1 taskId, 2 weight), 16 dynamicTuningPrefix."""
    return msg((256, msg((2, [msg((1, q), (2, giver), (4, l), (16, True)) for q, l in quests]), (3, active_seconds),
                         (5, history_settings[0]), (6, history_settings[1]), (7, history_settings[2]),
                         (11, [msg((1, t), (2, w)) for t, w in task_sources]), (16, tuning_prefix))))

def custom_level_up_dialog(level, award_loot_table):
    """ProtoCustomLevelUpDialog (228): 2 level, 3 type (0 unlocked items), 4 cameraTarget and
    5 buttonLocText (empty: no pan, the default button text), 12 awardItemsLootTable."""
    return msg((228, msg((2, level), (4, ''), (5, ''), (12, award_loot_table))))

def scripted_orderboard(slots_expression, skip_expression, orders, item_sources=(), schema_ids=()):
    """ProtoOrderboard (253) whose first orders are scripted: 2 defaultItemSources (each of
    chooseWeight 1) and 3 orderSchemaSources (the orders generated once the scripted ones are used up),
    13 scriptedOrderSequences (ProtoScriptedOrder: 1 sequenceId, 2 tasks, 3 rewards),
    24 numOrderSlotsExpression, 26 skipRefreshSecondsExpression."""
    return msg((253, msg((2, [msg((1, i), (2, t), (4, expr('1'))) for i, t in item_sources]), (3, [msg((1, i)) for i in schema_ids]),
                         (13, [msg((1, i), (2, t), (3, r)) for i, t, r in orders]),
                         (24, slots_expression), (26, skip_expression))))

# RewardCalculatorType.LootTableBonus (ProtoOrderSchema.cs, counted from 0)
LOOT_TABLE_BONUS = 4

def order_schema(quantity_weights, num_tasks_weights, max_crop_tasks, xp_ratio, loot_table):
    """ProtoOrderSchema (254) built by the default order builder: 2 taskBuilders
    (ProtoOrderTaskBuilder: 11 quantityWeights), 9 rewardCalculator (ProtoOrderRewardCalculator:
    1 type, 11 xpRatioRange (Range: 1 min, 2 max), 31 additionalLootTable), 112 numTasksWeights,
    113 maxNumMillTasks and 116 maxNumCropTasks (0 would allow no crop)."""
    return msg((254, msg((2, msg((11, list(quantity_weights)))),
                         (9, msg((1, LOOT_TABLE_BONUS), (11, msg((1, xp_ratio), (2, xp_ratio))), (31, loot_table))),
                         (112, list(num_tasks_weights)), (113, max_crop_tasks), (116, max_crop_tasks))))

def quest_with_rewards(quest_line, tasks, rewards, giver='granny'):
    """ProtoQuest (115) that starts and completes by itself: 2 visible, 5 questLine, 12 tasks,
    25 giverName, 26 autoStart, 30 autoComplete, 35 rewards (ProtoQuestReward: 1 item, 2 amount)."""
    return msg((115, msg((2, True), (5, quest_line),
                         (12, [msg((1, t), (2, q), (3, kind), (5, p), (6, a)) for t, q, kind, p, a in tasks]),
                         (25, giver), (26, True), (30, True),
                         (35, [msg((1, i), (2, a)) for i, a in rewards]))))
# QuestTaskType.BuildingConstructionComplete (src/QuestTypes.cs, counted from 0)
BUILDING_CONSTRUCTION_COMPLETE = 14
# QuestTaskType.CropCompletedEvent (a crop harvested)
CROP_COMPLETED_EVENT = 26

def ftue_quest(quest_line, tasks, start_actions, giver='granny', spawns_from=None):
    """ProtoQuest (115) of the tutorial: 2 visible, 4 spawnsFrom (the phase before it: it starts
    once that one completes), 5 questLine, 12 tasks, 25 giverName, 26 autoStart,
    28 onStartActions (PelneVexAction: 1 actionType, 4 param1 ... 10 param7; the action manager
    runs them in order once the farm is loaded), 47 isFTUE (the forced flow holds the game while it
    runs), 48 invisibleAutoComplete (completes by itself, without its dialog, once its tasks are done)."""
    return msg((115, msg((2, True), (4, spawns_from), (5, quest_line),
                         (12, [msg((1, t), (2, q), (3, kind), (5, p), (6, a)) for t, q, kind, p, a in tasks]),
                         (25, giver), (26, True),
                         (28, [msg((1, action[0]), *[(4 + i, v) for i, v in enumerate(action[1:])]) for action in start_actions]),
                         (47, True), (48, True))))

def land_expansion(loot_table, unlock_level=0, unlock_coins=0, hero=None, plot_contains='',
                   parts=(0, 0, 0), enforce_adjacency=False):
    """ProtoLandExpansion (207): 3 hero, 8 unlockLevel, 10 unlockCoins, 12 lootTableId,
    16 dc_plotContains, 18/19 customPurchaseText and customErrorText (none: empty, as the toaster
    translates them), 23/24/25 the rare, uncommon and common part amounts, 26 enforceAdjacency.
    The entry's id is its plot "x,y"."""
    rare, uncommon, common = parts
    return msg((207, msg((3, hero), (8, unlock_level or None), (10, unlock_coins or None), (12, loot_table),
                         (16, plot_contains), (18, ''), (19, ''), (23, rare or None), (24, uncommon or None),
                         (25, common or None), (26, enforce_adjacency or None))))

def obstacle(prefab, cost_item, cost_amount, loot_table, max_use, generate_on_expansion=False, use_clearing_part=False):
    """ProtoObstacles (208 under ProtoMarketItem): 7 prefab, 9 clearingParts
    (ProtoObstacleClearingPart: 1 costItem, 2 costAmount, 3 multiRollLoottables), 10 maxUse,
    14 generateOnExpansion, 17 useClearingPart (a tap opens the clear window)."""
    return msg((208, msg((7, prefab), (9, msg((1, cost_item), (2, cost_amount), (3, pair(loot_table, 1)))),
                         (10, max_use), (14, generate_on_expansion or None), (17, use_clearing_part or None))))

# SVMarketCategories.Category.Backporch: the market items edit mode may store on the back porch
BACKPORCH = 9

def backporch_decoration(icon, prefab, costs, level_unlock, sell_price):
    """ProtoDecoration (202) of a market item (1001: 102 marketIcon, 103 purchaseCosts, 104 levelUnlock,
    114 sellPrice, 116 marketCategory) in the back porch's category."""
    return msg((1001, decoration(icon, prefab) + msg((102, icon), (103, [pair(k, v) for k, v in costs]),
                                                     (104, level_unlock), (114, sell_price), (116, BACKPORCH))))

# --- merchants, lighthouse, dragon merchant, treasure hunting, wholesaler, game of chance,
# prize boxes ------------------------------------------------------------------------------------

def goods_item(icon, source=None, offer_price=0, offer_xp=0, make_seconds=0, level_unlock=None,
             show_in_barn=True, hide_in_merchant=99, hide_in_dragon=99, prize_box=None, seafaring=()):
    """ProtoInventoryItem (110): 15 icon, 9 levelUnlock, 16 showInBarn, 19 source1,
    27 creationTimeFromScratchSeconds, 43 hideInMerchantLevel, 45 offerPrice, 46 offerXp,
    47 hideInDragonMerchantLevel, 83 prizeBoxId, the seafaring fields (see trade)."""
    return msg((110, msg((15, icon), (9, level_unlock), (16, show_in_barn or None), (19, source),
                         (27, make_seconds or None), (43, hide_in_merchant or None), (45, offer_price or None),
                         (46, offer_xp or None), (47, hide_in_dragon or None), (83, prize_box), *trade(seafaring))))

def merchant_data(min_offers, max_offers, offer_wait, active_seconds, wait_seconds, sources, level_unlock=1,
                 check_crafting=False, prefab=None):
    """ProtoMerchant (206 under ProtoMarketItem 1001, 104 levelUnlock): 34 maxOffers, 35 minOffers,
    36 offerWaitSeconds, 38 activeSeconds, 39 waitSeconds, 46 sources (ProtoMerchantSource:
    1 merchantId, 2 itemId, 3 chance, 4 maxSlots, 5 pikeSpecialChance), 49 goldBonusMultiplier,
    50 xpBonusMultiplier, 51 checkCraftingAbility, 17 prefab."""
    return msg((1001, msg((206, msg((17, prefab), (34, max_offers), (35, min_offers), (36, offer_wait), (38, active_seconds),
                                    (39, wait_seconds),
                                    (46, [msg((1, m), (2, i), (3, c), (4, s), (5, k)) for m, i, c, s, k in sources]),
                                    (49, 1.0), (50, 1.0), (51, check_crafting or None))),
                          (104, level_unlock))))

def goods_workshop(level_unlock):
    """ProtoWorkshop (210 under ProtoMarketItem 1001, 104 levelUnlock), no fields of its own."""
    return msg((1001, msg((210, b''), (104, level_unlock))))

def stack_size_table(difficulty, start_min, start_max, merchant_type):
    """ProtoMerchantStackSizeCalculationTable (220): 2 difficulty, 3 startMinSize, 4 levelToMaxInc,
    5 levelToMinInc, 6 minSizeInc, 7 startMaxSize, 8 maxSizeInc, 9 merchantType."""
    return msg((220, msg((2, difficulty or None), (3, start_min), (4, 1), (5, 1), (6, 0.0), (7, start_max),
                         (8, 0.0), (9, merchant_type))))

def deck(cards, size):
    """ProtoDeckOfCards (230): 2 cards (ProtoRandomCard: 1 item, 2 chance, 3 amount), 3 deckSize."""
    return msg((230, msg((2, [msg((1, i), (2, c), (3, a)) for i, c, a in cards]), (3, size))))

def tuning(value=None, expression=None):
    """ProtoTuning (227): 2 stringValue, 3 expressionValue."""
    return msg((227, msg((2, value), (3, expression))))

def timed_orderboard(prefix, slots_expression, scripted, bulk_loot, wholesale=True):
    """ProtoOrderboard (253): 4 rewardMultiplier, 11 tuningsPrefix, 13 scriptedOrderSequences
    (ProtoScriptedOrder: 2 tasks, 3 rewards), 24 numOrderSlotsExpression, 31 sellOrdersWholesale,
    51 isTimed, 52 bulkRewardLootTableId."""
    return msg((253, msg((4, 1.0), (11, prefix), (13, [msg((2, t), (3, r)) for t, r in scripted]),
                         (24, slots_expression), (31, wholesale), (51, True), (52, bulk_loot))))

def prize_box(loot_ids, amounts, dialog=None, prefab=None):
    """ProtoPrizeBox (248): 2 prizeBoxDialogPrefab (a registered dialog's name), 3 lootOrDeckIds,
    4 prizeBoxPrefab (the box shown), 6 lootOrDeckAmounts."""
    return msg((248, msg((2, dialog), (3, list(loot_ids)), (4, prefab), (6, list(amounts)))))

def twitter_package(tweets, variant=0, cogs=None):
    """ProtoTwitterPackage (235): 2 tweets (ProtoTwitterTweet: 1 message, 2 url, 3 icon), 7 cogs (the
    Facebook story's object id), 8 experimentVariant."""
    return msg((235, msg((2, [msg((1, m), (2, u), (3, i)) for m, u, i in tweets]), (7, cogs), (8, variant or None))))

def facebook_object(action, objtype, image):
    """ProtoFacebookObject (223): 2 action, 3 objtype, 4 image."""
    return msg((223, msg((2, action), (3, objtype), (4, image))))

def reward_reel(loot_table_id, spin_cost, respin_cost, free_spin_item, teaser_table_id, min_teasers, first_teaser):
    """ProtoRewardReel (a tournament's buff reel): 1 lootTableId, 2 spinCostItem, 3 spinCostAmount,
    4 respinCostItem, 5 respinCostAmount, 6 freeSpinItem, 7 teaserLootTableId, 8 minTeaserCount,
    9 firstTeaserItemId (shown before the first spin)."""
    return msg((1, loot_table_id), (2, spin_cost[0]), (3, spin_cost[1]), (4, respin_cost[0]), (5, respin_cost[1]),
               (6, free_spin_item), (7, teaser_table_id), (8, min_teasers), (9, first_teaser))

def reel_drop(item_id, amount):
    """A reel's reward: a random drop of the reel's one xor group (one comes a spin), shown in the UI
    (3 showInUI), as a reel shows only the rewards its table shows."""
    return msg((401, msg((411, msg((15, 'reel'))), (11, 1.0))), (1, item_id), (2, amount), (3, True))

# The weekly tournament's reward reel: a spin for 10 coins, a respin for a cash, one of its loot's goods.
TOURNAMENT_REEL = reward_reel('tournament_reel_loot', ('coin', 10), ('cash', 1), 'tournament_reel_free_spin',
                              'tournament_reel_loot', 3, 'wheat')

def dialogs_by_component(prefab_from_component, dialog_prefabs):
    """ProtoUIManagerData (120): 3 dialogPrefabs (opened by name), 5 prefabNameFromComponentType."""
    return msg((120, msg((3, list(dialog_prefabs)), (5, [msg((1, k), (2, v)) for k, v in prefab_from_component]))))

def sea_sector():
    """ProtoSeaSector (244): no fields needed; its id is its "x,y" key."""
    return msg((244, b''))

def treasure_hunt(tools):
    """ProtoTreasureHunt (245): 6 searchTools (ProtoTreasureHuntTool: 1 tool, 2 searchTime,
    3 lootTableId); experimentVariant 0."""
    return msg((245, msg((6, [msg((1, t), (2, s), (3, l)) for t, s, l in tools]))))

def weighted_list(entries):
    """ProtoWeightedListOfProtoIds (250): 2 weightedList (Entry: 1 protoId, 2 weight)."""
    return msg((250, msg((2, [msg((1, i), (2, w)) for i, w in entries]))))

def game_of_chance(weighted_list_id, free_picks, rewards, purchase_costs, pick_costs):
    """ProtoGameOfChance (249): 2 weightedListOfLootTables, 4 initialPickCount, 10 pickCosts and
    11 purchaseCosts (1 itemName, 2 itemAmount), 13 numberOfRewards."""
    return msg((249, msg((2, weighted_list_id), (4, free_picks), (10, [msg((1, k), (2, v)) for k, v in pick_costs]),
                         (11, [msg((1, k), (2, v)) for k, v in purchase_costs]), (13, rewards))))

def game_of_chance_settings(search_range, special_items, credit_packages):
    """ProtoGameOfChanceGlobalSettings (251): 1 leaderboardSearchRanges (1 min, 2 max), 2 specialItems
    (map entries: 1 item, 2 SpecialItem: 1 minRequiredAmount, 2 leaderboardItemValue), 3 creditPackages
    (1 price, map entries: 1 item, 2 amount; 2 creditAmount)."""
    return msg((251, msg((1, [msg((1, float(search_range[0])), (2, float(search_range[1])))]),
                         (2, [msg((1, i), (2, msg((1, m), (2, v)))) for i, m, v in special_items]),
                         (3, [msg((1, [msg((1, k), (2, a)) for k, a in price]), (2, c)) for price, c in credit_packages]))))

# --- events and leaderboards -------------------------------------------------------------------

def event_v2_of(kind, fields, start, end, level_unlock=None, intro_quest=None, bonus_quests=None,
                end_quest=None, temp_buildings=None, gem_dialog=None, reward_dialog=None):
    """A subtype of ProtoEventV2 (237): the subtype's message under its tag first, then the base
    fields 2 state (Live = 0), 3 startTimestamp, 4 endTimestamp, 6 levelUnlock, 8 introFTUEQuestId,
    9 endFTUEQuestId, 10 bonusQuests (ProtoEventV2BonusQuest: 1 questId, 2 lootTableId,
    3 autoGrantReward, 4 questType, ManualActivate = 1 when given), 12 tempBuildings
    (ProtoEventV2TempBuilding: 1 name, the building's object on the farm), 100 GemDialog (the main
    dialog), 101 RewardDialog."""
    return msg((237, msg((kind, fields)) + msg((2, 0), (3, start), (4, end), (6, level_unlock), (8, intro_quest),
                                               (9, end_quest),
                                               (10, [msg((1, b[0]), (2, b[1]), (3, b[2]), (4, b[3] if len(b) > 3 else None))
                                                     for b in (bonus_quests or [])]),
                                               (12, [msg((1, n)) for n in (temp_buildings or [])]),
                                               (100, gem_dialog), (101, reward_dialog))))

# MotdCardType.EventIntro (src/MotdCardType.cs, counted from 0): the events' intro cards
EVENT_INTRO = 23

def event_ui(prefab_from_component, dialogs):
    """ProtoUIManagerData (120) of the events' views: 3 dialogPrefabs (opened by name, the event
    data's dialog names end their paths), 5 prefabNameFromComponentType (map entries: 1 key, 2 value)."""
    return msg((120, msg((3, dialogs), (5, [msg((1, k), (2, v)) for k, v in prefab_from_component]))))

def weekly_challenge(start, end, challenge_seconds, points_item, thresholds, tournaments=None, **base):
    """ProtoWeeklyChallengeEventV2 (258 under ProtoEventV2): 1000 challengeTimeSeconds,
    1002 eventPointsItemId, 1004 thresholds (ProtoWeeklyChallengeEventV2Threshold: 3 tierBaseValue,
    4 tierMultipliers), 1007 tournamentConfigs (ProtoWeeklyChallengeTournament: 1 id, 3
    fauxLeaderboardId, 4 realLeaderboardId, 2 tournamentBuffReels: the reels after the ids)."""
    return event_v2_of(258, msg((1000, challenge_seconds), (1002, points_item),
                                (1004, [msg((3, base), (4, [float(m) for m in mults])) for base, mults in thresholds]),
                                (1007, [msg((1, t[0]), (2, list(t[3:])), (3, t[1]), (4, t[2])) for t in (tournaments or [])])),
                       start, end, **base)

def leaderboard_event(start, end, points_item, bonus_quests=None, stages=None, **base):
    """ProtoLeaderboardEventV2 (240 under ProtoEventV2): 1000 leaderboardStages (ProtoLeaderboardStage:
    2 leaderboardId), 1002 eventPointsItemId."""
    return event_v2_of(240, msg((1000, [msg((2, b)) for b in (stages or [])]), (1002, points_item)), start, end,
                       bonus_quests=bonus_quests, **base)

def connect4_event(start, end, phases, offer_sets, points_item, sub_rewards, order_board_dialog=None, **base):
    """ProtoConnect4EventV2 (246 under ProtoEventV2): 1000 phases (ProtoConnect4EventV2Phase:
    2 phaseId, 3 rewardsLootTableId, 4 phaseQuestId), 1001 offerSets, 1002 eventPointsItem, 1003 OrderBoardDialog,
    1010 subRewards (ProtoConnect4SubReward: 2 pointsId, 3 pointsAmount, 4 prizeBoxId)."""
    return event_v2_of(246, msg((1000, [msg((2, p), (3, t), (4, q)) for p, q, t in phases]), (1001, offer_sets),
                                (1002, points_item), (1003, order_board_dialog),
                                (1010, [msg((2, i), (3, a), (4, b)) for i, a, b in sub_rewards])),
                       start, end, **base)

def connect4_offer_set(buy_through_price, fast_finish_seconds, fast_finish_bonus, offers):
    """ProtoConnect4OfferSet (247): 5 fastFinishTimeSeconds, 6 fastFinishBonus, 7 buyThroughPrice,
    10 offers (ProtoConnect4Offer: 1 id, 2 item, 3 amount, 4 points, 5 coins, 6 xp), row by row."""
    return msg((247, msg((5, fast_finish_seconds), (6, fast_finish_bonus), (7, buy_through_price),
                         (10, [msg((1, o), (2, i), (3, a), (4, p), (5, c), (6, x)) for o, i, a, p, c, x in offers]))))

def crafting_event(start, end, phases, intro_quest=None, bonus_quests=None, **base):
    """ProtoCraftingEventV2 (239 under ProtoEventV2): 1000 phases (ProtoCraftingEventV2Phase:
    2 phaseId, 3 rewardsLootTableId, 4 phaseQuestId)."""
    return event_v2_of(239, msg((1000, [msg((2, p), (3, t), (4, q)) for p, t, q in phases])),
                       start, end, intro_quest=intro_quest, bonus_quests=bonus_quests, **base)

# QuestTaskType.JoinAlliance (src/QuestTypes.cs, counted from 0)
JOIN_ALLIANCE = 34

def coop_event(start, end, challenges, themes, points_item, challenge_key, intro_quest=None, **base):
    """ProtoCoopEventV2 (238 under ProtoEventV2): 1000 challenges (ProtoCoopChallenge: 2 challengeId,
    3 duration, 4 rewardsLootTableId, 7 maxNumOfOrders, 8 startTime, 9 guildCurrencyName), 1001 themes
    (ProtoCoopChallengeTheme: 2 themeId, 3 merchantName), 1004 eventPointItemId,
    1005 currentChallengeZRuntime (the runtime setting naming the challenge the co-op is on)."""
    return event_v2_of(238, msg((1000, [msg((2, c), (3, d), (4, r), (7, n), (8, t), (9, g)) for c, t, d, r, n, g in challenges]),
                                (1001, [msg((2, i), (3, m)) for i, m in themes]),
                                (1004, points_item), (1005, challenge_key)),
                       start, end, intro_quest=intro_quest, **base)

def coop_merchant(max_offers, sources):
    """An event's merchant: ProtoMerchant (206 under ProtoMarketItem 1001): 34 maxOffers, 46 sources
    (ProtoMerchantSource: 1 merchantId, 2 itemId, 3 chance, 6 points (event points an item),
    8 pointMultiplier (percent)), 49 goldBonusMultiplier."""
    return msg((1001, msg((206, msg((34, max_offers),
                                    (46, [msg((1, m), (2, i), (3, c), (6, p), (8, x)) for m, i, c, p, x in sources]),
                                    (49, 1.0))))))

def paid_quest(quest_line, tasks, auto_start, completes_unseen=False, giver='granny', rewards=()):
    """ProtoQuest (115) whose tasks can be bought through: 2 visible, 5 questLine, 12 tasks
    (ProtoQuestTask: 1 id, 2 quest, 3 type, 5 param, 6 amount, 13 hardCash), 25 giverName (the quest
    log and the quest dialogs look the giver up), 26 autoStart, 35 rewards (ProtoQuestReward: 1 item,
    2 amount), 48 invisibleAutoComplete (completes by itself, without its dialog, once its tasks are
    done)."""
    return msg((115, msg((2, True), (5, quest_line),
                         (12, [msg((1, t), (2, q), (3, kind), (5, p), (6, a), (13, cash)) for t, q, kind, p, a, cash in tasks]),
                         (25, giver), (26, auto_start), (35, [msg((1, i), (2, a)) for i, a in rewards]),
                         (48, completes_unseen or None))))

def event_board_event(event_id, start, stop, quest_id, milestones=None, title_key=None, description_key=None, icon=None):
    """ProtoEventBoardEvent (252): 2 eventID, 4 startTimestamp, 5 stopTimestamp, 7 questId,
    8 milestones (the quest's progress each milestone takes), 12 descriptionTitleKey,
    13 descriptionKey, 14 icon."""
    return msg((252, msg((2, event_id), (4, start), (5, stop), (7, quest_id), (8, milestones),
                         (12, title_key), (13, description_key), (14, icon))))

def themed_content(name_key, start, end, phases):
    """ProtoThemedContent (272): 2 nameLocKey, 3 startTimeExpression, 4 endTimeExpression, 11 phases
    (ProtoThemedContentPhase: 1 questId, 2 iconName)."""
    return msg((272, msg((2, name_key), (3, start), (4, end), (11, [msg((1, q), (2, i)) for q, i in phases]))))

def real_league(tier_prefix, participants, rewards=None):
    """ProtoRealLeague (271 under ProtoLeague 265): 100 tierPrefix, 102 rewards (ProtoRealLeagueReward:
    2 id, 3 rank counted from 1, 5 lootTableId); the base 2 numParticipants."""
    return msg((265, msg((271, msg((100, tier_prefix),
                                   (102, [msg((2, i), (3, r), (5, t)) for i, r, t in (rewards or [])]))),
                         (2, participants))))

def real_leaderboard(server_key, no_leagues_id, start, period_seconds, duration_seconds, update_seconds):
    """ProtoRealLeaderboard (270 under ProtoPeriodicLeaderboard 263 under ProtoAbstractLeaderboard 262):
    200 leaderboardServerKey, 203 noLeaguesId; 100 periodSeconds; the base 2 durationSeconds,
    3 startDateTimestamp, 4 updateFrequencySeconds."""
    return msg((262, msg((263, msg((270, msg((200, server_key), (203, no_leagues_id))), (100, period_seconds))),
                         (2, duration_seconds), (3, start), (4, update_seconds))))

# --- social boosts -----------------------------------------------------------------------------

# ProtoBoostConfig.Group.SOCIAL_BOOST; BoostModifierType.BonusSellCoins (src/BoostModifierType.cs)
SOCIAL_BOOST, SELL_COINS = 1, 4

def boost_template(modifier_type, template):
    """ProtoBoostTemplate (274): 2 type (BoostModifierType), 3 template (map entries: 1 key,
    2 value)."""
    return msg((274, msg((2, modifier_type), (3, [msg((1, k), (2, v)) for k, v in template]))))

def boost_config(item_id, target, template, params, duration, rarity, icon):
    """ProtoBoostConfig (275): 2 item, 3 target, 4 template, 5 templateParams (map entries),
    6 groupType, 7 duration, 8 rarity (COMMON 0), 9 icon."""
    return msg((275, msg((2, item_id), (3, target), (4, template), (5, [msg((1, k), (2, v)) for k, v in params]),
                         (6, SOCIAL_BOOST), (7, duration), (8, rarity or None), (9, icon))))

def social_boost_manager(offers, level_lock):
    """ProtoSocialBoostManager (277): 2 buyOffers (SocialBoostBuyOffer: 2 item, 3 costCurrency,
    4 costCountExpression, 5 cooldown, 6 scrollCount, 7 guaranteedType, 8 guaranteedCount),
    3 levelLock."""
    return msg((277, msg((2, [msg((2, i), (3, c), (4, e), (5, cd), (6, n), (8, g)) for i, c, e, cd, n, g in offers]),
                         (3, level_lock))))

def prize_box_item(icon, prize_box_id):
    """ProtoInventoryItem (110) that opens as a prize box: 15 icon, 83 prizeBoxId."""
    return msg((110, msg((15, icon), (83, prize_box_id))))

def in_app_purchase(item_code, amounts, card_type, icon):
    """ProtoInAppPurchase (214), a real-money package shown and recommended on the buy page: 2 itemCode
    (its product in the store's catalogue), 9 icon, 10 showToUser, 11 currencyAmounts, 24 recommend,
    26 cardType (IAPCardType: Coins 0, Keys 1, the premium currency's page)."""
    return msg((214, msg((2, item_code), (9, icon), (10, True), (11, [pair(k, v) for k, v in amounts]), (24, True),
                         (26, card_type))))

# --- the entries -------------------------------------------------------------------------------

ENTRIES = [
    # Settings the start reads (GameProtoDatabase, SVPlayer, HeroManager, the currency checks).
    ('SoftCostCurrency', setting('coin')),
    ('HardCostCurrency', setting('cash')),
    ('ConsumablesCurrency', setting('consumables')),
    ('SpecialCostCurrency', setting('key')),
    ('SpecialCostCurrencyNames', setting('key;tickets')),
    ('SpecialCurrencyDeckOfCardsKey', setting('key')),
    ('LoggedCurrencies', setting('coin;cash')),
    ('FarmPlot', setting('plot')),
    ('MaxLevelLootTable', setting('maxlevel_loot')),
    ('MaxHeroesToRender', setting('4')),
    ('FBConnectPromptLevel', setting('5')),
    ('testInt', setting('127')),
    ('testFloat', setting('0.56')),
    ('testString', setting('Once upon a time')),
    ('ShowAltPlayerCard', setting(expression=expr('1', '2', '>'))),
    # The leaderboards' leagues (LeaderboardManager): off.
    ('Leaderboard_LeaguesOnOff', setting(expression=expr('0'))),
    # The buy page (IAPManager): the plain layout, no theme packs, no consumables.
    ('BuyPage_NewLayout', setting(expression=expr('0'))),
    ('BuyPage_ShowThemePack', setting(expression=expr('0'))),
    ('ConsumablesAvailable', setting(expression=expr('0'))),
    # The entity chunks (SVLoadingCoords): bins of tilesPerExpansion tiles, walked in rings
    # from the bin at 0,0.
    ('mapChunkCenterX', setting('0')),
    ('mapChunkCenterZ', setting('0')),

    # Items: the currencies, xp and farm goods.
    ('coin', item('icon_coins', hard_cash_price=1)),
    ('cash', item('icon_cash')),
    ('key', item('icon_keys')),
    ('xp', item('icon_xp')),
    ('wheat', item('icon_wheat', sell_price=3, show_in_silo=True, seafaring=(1, 10, 1, 4), hard_cash_price=1)),
    ('corn', item('icon_corn', sell_price=5, show_in_silo=True, level_unlock=2, seafaring=(1, 10, 2, 7), hard_cash_price=1)),
    ('eggs', item('icon_eggs', sell_price=8, show_in_barn=True, level_unlock=3, seafaring=(1, 10, 3, 10), hard_cash_price=2)),

    # Levels.
    ('level_1', level(1, 0, 2)),
    ('level_2', level(2, 100, 2)),
    ('level_3', level(3, 250, 3)),
    ('level_4', level(4, 500, 3)),
    ('level_5', level(5, 1000, 4)),

    # Crops and what harvesting them drops.
    ('crop_wheat', crop(1, 'Crops/crop_wheat', 'icon_wheat', 'crop_wheat_harvest', 'wheat', 120, 'coin', 5)),
    ('crop_corn', crop(2, 'Crops/crop_corn', 'icon_corn', 'crop_corn_harvest', 'corn', 300, 'coin', 10)),
    ('crop_wheat_harvest', loot_table([fixed_drop('wheat', 2)], [random_drop('xp', 1, 0.5)])),
    ('crop_corn_harvest', loot_table([fixed_drop('corn', 2)], [random_drop('xp', 2, 0.5)])),
    ('maxlevel_loot', loot_table([fixed_drop('cash', 1)], [])),

    # Buildings and market items.
    ('building_barn', building('Buildings/building_barn', 1, 0)),
    ('building_silo', building('Buildings/building_silo', 1, 0)),
    ('deco_fence', market(decoration('icon_fence', 'Decorations/deco_fence'), 'icon_fence', [('coin', 10)], 1, priority=1, sell_price=2,
                           category=MARKET_DECORATION)),
    ('merchant_pike', market(merchant('Merchants/merchant_pike', 'icon_pike', 1, 3, 600, 3600, 7200,
                                      [('merchant_pike', 'wheat', 60, 1), ('merchant_pike', 'corn', 40, 1)]),
                             'icon_pike', [('coin', 100)], 3)),

    ('mill_flour', market(mill('Mills/mill_flour', 'icon_mill_flour',
                               [([('wheat', 3)], 300, 'mill_flour_output', 'flour', 1)]),
                          'icon_mill_flour', [('coin', 50)], 2, category=MARKET_BUILDINGS)),
    ('flour', item('icon_flour', sell_price=12, show_in_barn=True, level_unlock=2, seafaring=(1, 10, 5, 15))),
    ('mill_flour_output', loot_table([fixed_drop('flour', 1, show_in_ui=True)], [])),
    ('workshop_kitchen', market(workshop('Workshops/workshop_kitchen', 'kitchen', 'icon_kitchen', 1, 2),
                                'icon_kitchen', [('coin', 200)], 4, group='kitchen')),
    ('storage_barn_1', storage_level(1, 50, [], BARN)),
    ('storage_barn_2', storage_level(2, 75, [('coin', 100)], BARN)),
    ('storage_silo_1', storage_level(1, 50, [], SILO)),

    ('boost_fast_wheat', market(boost('grow', 'icon_boost_grow', 'cash', 5, 3600,
                                      [('boost_fast_wheat_mod', 'boost_fast_wheat', 'wheat', 20)],
                                      prefabs='Boosts/boost_fast_wheat'),
                                'icon_boost_grow', [('cash', 5)], 1, category=MARKET_SPECIAL)),
    ('motd_rate_game', motd('Dialogs/RateThisGame', RATE_THIS_GAME, 5, 86400)),
    # ---- Market, purchases, boosts: the market's dialog (by its component, for the
    # market's openers) and how many decorations may stand on the farm.
    ('SVUIManagerListInfo@market', ui_manager_data([('Market', 'Prefabs/UI/Market/Market'),
                                                        ('MarketBoostPurchaseConfirm', 'Prefabs/UI/Market/MarketBoostPurchaseConfirm'),
                                                        ('MotdMainDialog', 'Prefabs/UI/Motd/MotdMainDialog'),
                                                        ('IAPv2Dialog', 'Prefabs/UI/IAPv2Dialog')])),
    ('MarketDecoPlacedLimit', setting('20')),
    # The buy page (IAPManager, ButtonOpenInAppPurchaseDialog): the plain purchase dialog.
    ('BuyPage_NewDialog', setting(expression=expr('0'))),
    # The purchase collection (a pack MOTD): a scarecrow and a bench bought with coins from its
    # cards, opened by its HUD button until the end time; then placed from the market for free.
    ('deco_scarecrow', market(decoration('icon_scarecrow', 'Decorations/deco_scarecrow'), 'icon_scarecrow',
                                  [('coin', 15)], 1, priority=2, sell_price=3, category=MARKET_DECORATION)),
    ('deco_bench', market(decoration('icon_bench', 'Decorations/deco_bench'), 'icon_bench',
                              [('coin', 20)], 1, priority=3, sell_price=4, category=MARKET_DECORATION)),
    ('motd_collection', motd('Prefabs/UI/Motd/PurchaseMOTD', BONO_COLLECTION, 1, 0)),
    ('PurchaseCollection_Active', setting(expression=expr('1'))),
    ('PurchaseCollection_IAP_IDs', setting('deco_scarecrow,deco_bench')),
    ('PurchaseCollectionKey', setting('collection')),
    ('PurchaseCollectionEndTimestamp', setting(expression=expr('2000000000'))),
    ('PurchaseCollectionBuyAllDiscount', setting('0')),
    # Twice-is-nice offers (after a real-money purchase, which the store stand-in never completes): off.
    ('TwiceIsNiceActive', setting(expression=expr('0'))),
    # Watch to earn: two videos a day, each rewarded with a cash.
    ('WatchToEarnMaxViews', setting('2')),
    ('WatchToEarnRewards', setting('cash,1')),
    # The dialog a watched video's reward is claimed in (opened by name).
    ('SVUIManagerListInfo@watch_to_earn', ui_dialog_list(['Prefabs/UI/WatchToEarnRewardDialog'])),
    # Real-money packages of cash (the buy page's cash page), sold through the store.
    ('iap_cash_small', in_app_purchase('cash_small', [('cash', 10)], 1, 'icon_cash')),
    ('iap_cash_medium', in_app_purchase('cash_medium', [('cash', 25)], 1, 'icon_cash')),
    ('iap_cash_large', in_app_purchase('cash_large', [('cash', 60)], 1, 'icon_cash')),
    # A paid package's purchase (GameMECOManager) gives no gift to the alliance.
    ('SocialBuyActive', setting(expression=expr('0'))),
    # ---- end of market, purchases, boosts

    # A quest, the orderboard and an event.
    ('quest_first_harvest', quest('ftue', [('quest_first_harvest_task', 'quest_first_harvest', RESOURCE_CHANGED, 'wheat', 3)],
                                  giver='granny', on_complete_actions=[('OpenDynamicQuestSeriesActiveQuest', 'dq_farm_series', 'true')])),
    ('orderboard_main', orderboard([('wheat', SOURCE_CROP), ('corn', SOURCE_CROP)], 1.0, expr('3'), ['order_schema'])),
    ('event_spring', event_v2(expr('0'), expr('2000000000'), 5)),
    # ---- Merchants, lighthouse, dragon merchant, treasure hunting, wholesaler, game of
    # chance, prize boxes.
    # Goods the merchants ask for: made at two workshops, quick (jam), middling (pie), slow (cake);
    # a pearl, a shell and a coral are the lighthouse's rare treasures (the next order takes one the
    # last did not).
    ('bakery', goods_workshop(1)),
    ('dairy', goods_workshop(1)),
    ('jam', goods_item('icon_jam', 'bakery', offer_price=20, offer_xp=2, make_seconds=60, level_unlock=1, seafaring=(1, 5, 10, 25))),
    ('pie', goods_item('icon_pie', 'bakery', offer_price=40, offer_xp=4, make_seconds=900, level_unlock=1, seafaring=(1, 5, 20, 50))),
    ('cheese', goods_item('icon_cheese', 'dairy', offer_price=30, offer_xp=3, make_seconds=120, level_unlock=1, seafaring=(1, 5, 15, 40))),
    ('cake', goods_item('icon_cake', 'dairy', offer_price=90, offer_xp=9, make_seconds=7200, level_unlock=1, seafaring=(1, 5, 45, 110))),
    ('pearl', goods_item('icon_pearl', offer_price=150, offer_xp=15, level_unlock=1, show_in_barn=False)),
    ('shell', goods_item('icon_shell', offer_price=150, offer_xp=15, level_unlock=1, show_in_barn=False)),
    ('coral', goods_item('icon_coral', offer_price=150, offer_xp=15, level_unlock=1, show_in_barn=False)),
    ('normal_stack_0', stack_size_table(0, 2, 4, 'normal')),
    # The visiting merchant: two offers, one from each workshop.
    ('merchant_visiting', merchant_data(2, 3, 600, 0, 0, [('merchant_visiting', 'bakery', 50, 1, 0),
                                                    ('merchant_visiting', 'dairy', 50, 1, 0)],
                                  prefab='Merchants/merchant_visiting')),
    ('deck_eee_stamps_1', deck([('stamp_gold', 1.0, 1)], 4)),
    ('stamp_gold', item('icon_stamp_gold')),
    # The lighthouse merchant: farmland (1) and keepsake (2) goods, the treasures (3);
    # its order is six goods picked by the tunings' cards.
    ('lighthouse', merchant_data(6, 6, 0, 86400, 3600, [('lighthouse', 'jam', 0, 0, 1),
                                                           ('lighthouse', 'cheese', 0, 0, 2),
                                                           ('lighthouse', 'pie', 0, 0, 1),
                                                           ('lighthouse', 'cake', 0, 0, 2),
                                                           ('lighthouse', 'pearl', 0, 0, 3),
                                                           ('lighthouse', 'shell', 0, 0, 3),
                                                           ('lighthouse', 'coral', 0, 0, 3)],
                                    prefab='Lighthouse/Lighthouse_01')),
    ('LighthouseIsFeatureEnabled', setting(expression=expr('2', '1', '>'))),
    ('Map_Piece_01', item('icon_map_piece')),
    ('LHExtensionDuration', setting('3600')),
    ('LHExtensionCost', setting('5')),
    ('LHCurrency', setting('stamp_gold')),
    ('LHFarmlandItemCards', tuning('3')),
    ('LHKeepsakeItemCards', tuning('3')),
    ('LHEasyItemCards', tuning('2')),
    ('LHMediumItemCards', tuning('2')),
    ('LHHardItemCards', tuning('2')),
    ('LHEasyPureChainTimeThreshold', tuning('5')),
    ('LHMediumPureChainTimeThreshold', tuning('60')),
    ('LHEasyMinimumItemStack', tuning('2')),
    ('LHEasyMaximumItemStack', tuning('4')),
    ('LHMediumMinimumItemStack', tuning('1')),
    ('LHMediumMaximumItemStack', tuning('3')),
    ('LHHardMinimumItemStack', tuning('1')),
    ('LHHardMaximumItemStack', tuning('2')),
    # The dragon merchant (wholesaler's crates): a quick, a middling and a slow good, the order's
    # difficulty (E3D) from a tuning; two goods of each kind, as the next order takes none of the
    # last's. It opens at level 3, whose crates hold three. On the new farm (Merchants/merchant_dragon).
    ('merchant_dragon', merchant_data(3, 3, 0, 86400, 3600, [('merchant_dragon', 'jam', 0, 0, 0),
                                                       ('merchant_dragon', 'pie', 0, 0, 0),
                                                       ('merchant_dragon', 'cake', 0, 0, 0),
                                                       ('merchant_dragon', 'cheese', 0, 0, 0),
                                                       ('merchant_dragon', 'butter', 0, 0, 0),
                                                       ('merchant_dragon', 'honey', 0, 0, 0)],
                                check_crafting=True, level_unlock=3, prefab='Merchants/merchant_dragon')),
    ('butter', goods_item('icon_butter', offer_price=50, offer_xp=5, make_seconds=1200, level_unlock=1, seafaring=(1, 5, 25, 60))),
    ('honey', goods_item('icon_honey', offer_price=80, offer_xp=8, make_seconds=3600, level_unlock=1, seafaring=(1, 5, 40, 100))),
    # Its dialog's buy-through: a quarter off the missing goods' price, at most 50 keys.
    ('WholesalerDiscount', tuning('0.25')),
    ('WholesalerBuyThroughMaxKeys', tuning(expression=expr('50'))),
    ('E3dTuningId', setting('merchant_e3d')),
    ('merchant_e3d', tuning(expression=expr('5'))),
    # A returning player's difficulty: the same, so a later order keeps it.
    ('WholesalerLapserTuningReset', tuning(expression=expr('5'))),
    ('WholesalerShortTime', tuning('5')),
    ('WholesalerLongTime', tuning('60')),
    ('WholesalerShortWorkTime', tuning('10')),
    ('WholesalerMedWorkTime', tuning('30')),
    ('WholesalerLongWorkTime', tuning('240')),
    ('WholesalerItemCapBase', tuning('50')),
    # The seafarer opens at level 1, with its free extra slot.
    ('SeafarerUnlockLevel', setting('1')),
    ('SeafarerExtraSlotUnlockLevel', setting('1')),
    ('SeafaringDefaultTradePct', setting('100')),
    ('seafarer', market(decoration('icon_seafarer', 'Seafarer/seafarer'), 'icon_seafarer', [], 1,
                            show_in_market=False)),
    # The sea: two sectors of 4 tiles of 10 units, searched with a net that takes two seconds; the
    # boat that sails out to them.
    ('tilesPerSeaSector', setting('4')),
    ('tileSize', setting('10')),
    ('0,0', sea_sector()),
    ('1,0', sea_sector()),
    ('treasure_sea', treasure_hunt([('Net_01', 2, 'net_loot')])),
    ('treasure_boat', market(decoration('icon_boat', 'TreasureHunting/TreasureHuntingBoat'), 'icon_boat', [], 1,
                        show_in_market=False)),
    ('Net_01', item('icon_net')),
    ('net_loot', loot_table([fixed_drop('Map_Piece_01', 1), fixed_drop('coin', 25)], [])),
    # The wholesaler: a timed set of two orders and a bulk reward for filling both.
    ('wholesaler', timed_orderboard('wholesaler_tuning_', expr('2'), [('wheat:2', 'coin:10,xp:3'), ('corn:1', 'coin:5')],
                                        'bulk_loot')),
    ('bulk_loot', loot_table([fixed_drop('coin', 50)], [])),
    ('wholesaler_dock', market(decoration('icon_wholesaler', 'Wholesaler/wholesaler'), 'icon_wholesaler', [], 1,
                                   show_in_market=False)),
    # The game of chance: three cards from two loot tables, one free pick, 10 coins a game.
    ('GameOfChanceUnlockLevel', setting('1')),
    ('GOC_RevealAllMultiplier', setting('1')),
    ('game_of_chance_games', game_of_chance('game_of_chance_tables', 1, 3, [('coin', 10)], [('cash', 1)])),
    ('game_of_chance_tables', weighted_list([('game_of_chance_wheat', 1.0), ('game_of_chance_corn', 1.0)])),
    ('game_of_chance_wheat', loot_table([fixed_drop('wheat', 4)], [])),
    ('game_of_chance_corn', loot_table([fixed_drop('corn', 2)], [])),
    # Its spot on the farm (a tap opens the game of chance's dialog, named by the setting).
    ('GameOfChanceDialog', setting('GameOfChanceDialog')),
    # Its settings: the winners' feed searches the board's first ten; a won coral is posted to it;
    # three credits for 5 keys.
    ('game_of_chance_global_settings', game_of_chance_settings((0, 10), [('coral', 1, 10)], [([('key', 5)], 3)])),
    ('game_of_chance', market(decoration('icon_game_of_chance', 'GameOfChance/game_of_chance'),
                                  'icon_game_of_chance', [], 1, show_in_market=False)),
    # A prize box: an item whose box rolls the chest's loot table once.
    ('prizebox_daily', goods_item('icon_prizebox', prize_box='prizebox_daily_def', show_in_barn=False,
                              hide_in_merchant=None, hide_in_dragon=None)),
    ('prizebox_daily_def', prize_box(['chest_loot'], [1], dialog='PrizeBoxDialog', prefab='Prefabs/UI/PrizeBox_Daily')),
    # The daily treasure chest's spot on the farm and the chest's goods (its fixed drops).
    ('daily_chest', market(decoration('icon_chest', 'Props/DailyTreasureChest'), 'icon_chest', [], 1,
                               show_in_market=False)),
    ('DailyTreasureChest_loot', loot_table([fixed_drop('wheat', 5), fixed_drop('prizebox_daily', 1)], [])),
    # The special events' queue (a prize box's dialog waits in it, EVENT_MANAGER): it pumps a
    # second after the start and each second after; prize boxes have no limit.
    ('SpecialEventInitialWaitSeconds', setting('1')),
    ('SpecialEventBetweenWaitSeconds', setting('1')),
    ('SpecialEvent_EVENT_MANAGER_Limit', setting('-1')),
    ('chest_loot', loot_table([fixed_drop('coin', 20), fixed_drop('eggs', 1)], [])),
    # An order's loot bonus.
    ('bonus_loot', loot_table([fixed_drop('corn', 4)], [])),
    # The views the merchants' and minigames' code opens by their component type.
    ('SVUIManagerListInfo@merchants', dialogs_by_component([('LighthouseMerchantDialog', 'Prefabs/UI/LighthouseMerchantDialog'),
                                                ('WholesalerInfoDialog', 'Prefabs/UI/WholesalerInfoDialog'),
                                                ('DragonMerchantCompleteDialog', 'Prefabs/UI/DragonMerchantCompleteDialog'),
                                                ('DragonMerchantWaitDialog', 'Prefabs/UI/DragonMerchantWaitDialog'),
                                                ('TradeSellDialog', 'Prefabs/UI/TradeSellDialog')],
                                               ['Prefabs/UI/PrizeBoxDialog', 'Prefabs/UI/WholesalerDialog',
                                                'Prefabs/UI/GameOfChanceDialog'])),
    # The weekly tournament's reward reel (TOURNAMENT_REEL): its goods and its free spin.
    ('tournament_reel_loot', loot_table([], [reel_drop('wheat', 5), reel_drop('jam', 2), reel_drop('cheese', 2)])),
    ('tournament_reel_free_spin', item('icon_free_spin')),
    # ---- end of merchants, minigames and rewards

    # Farm production: the silo's and the barn's base levels and growth, what an upgrade
    # takes, the kitchen's levels (ids "<group>,<level>").
    ('nails', item('icon_nails', sell_price=10, show_in_barn=True, seafaring=(1, 5, 5, 15))),
    ('siloLevel01', storage_level(1, 50, [('nails', 2)], SILO)),
    ('vaultLevel01', storage_level(1, 50, [('nails', 2)], BARN)),
    ('SiloStorageIncrementLow', setting('25')),
    ('SiloStorageIncrementHigh', setting('50')),
    ('SiloStorageThreshold', setting('200')),
    ('SiloStorageCostMultiplier', setting('100')),
    ('SiloStorageIncrementMultiplier', setting('100')),
    ('VaultStorageIncrementLow', setting('25')),
    ('VaultStorageIncrementHigh', setting('50')),
    ('VaultStorageThreshold', setting('200')),
    ('VaultStorageCostMultiplier', setting('100')),
    ('VaultStorageIncrementMultiplier', setting('100')),
    ('kitchen,1', workshop_level(2, [])),
    ('kitchen,2', workshop_level(3, [('nails', 1)])),
    # The forager: a trial hire of an hour, searches for goods worth their seafaring price.
    ('berries', forageable('icon_berries', 4, (1, 10, 2, 5))),
    ('forager_shelly', hirable_forager('ForagerHireOptions', 'ForagerTrialDuration', 'ForagerRehireDiscounts',
                                       7200, 0, 0, 'forager_cooldown_done', [(2, 2), (5, 5)], ['nails'])),
    ('ForagerHireOptions', setting('')),
    ('ForagerTrialDuration', setting('3600')),
    ('ForagerRehireDiscounts', setting('10,20')),
    # The back forty truck: unlocked at level 5, three packages unloaded at a time.
    ('BackFortyLevelLock', setting('5')),
    ('BackFortyWebLevelLock', setting('5')),
    ('BackFortyOfferSlots', setting('3')),
    # The welcome basket of a player who has a web farm: a unit of cash a web farm level (WebLevel,
    # the tuning value the back forty sets before it reads this).
    ('WelcomeWagonReward', tuning(expression=expr("'WebLevel", '1', 'TuningValue', '()'))),
    # The truck itself, fixed on the new farm (its entry there names it as the code finds it), and
    # the back forty's dialogs: the first-time intro, the send, the receive and the goods waiting.
    ('back_forty_truck', msg((218, msg((2, 'Buildings/back_forty_truck'), (8, 1))))),
    ('SVUIManagerListInfo@back_forty', ui_manager_data([('BackFortyIntroDialog', 'Prefabs/BackForty/BackFortyIntroDialog'),
                                                            ('BackFortyDialog', 'Prefabs/BackForty/BackFortyDialog'),
                                                            ('BackFortyCongratsDialog', 'Prefabs/BackForty/BackFortyCongratsDialog'),
                                                            ('BackFortyGoodsWaitingDialog', 'Prefabs/BackForty/BackFortyGoodsWaitingDialog')])),
    # The adventure dialog a tap on an idle adventure site opens.
    ('MinNumHeroesToExplore', setting('1')),
    ('SVUIManagerListInfo@adventures', ui_manager_data([('FarmSceneDialog', 'Prefabs/Adventures/FarmSceneDialog')],
                                                           ['Prefabs/Adventures/FarmScene-CollectPrizes'])),
    # A critter habitat: a treat of seeds (3 coins in the treat shop: 3 purchaseCosts, 15 icon,
    # 24 sellPrice) brings a bunny in ten minutes, which leaves coins.
    ('treat_seeds', msg((110, msg((3, pair('coin', 3)), (15, 'icon_treat_seeds'), (24, 1))))),
    ('meadow_xp', item('icon_meadow_xp')),
    ('critter_bunny', critter('critter_bunny_loot', 0, 'photo_critter_bunny')),
    ('photo_critter_bunny', msg((110, msg((15, 'icon_photo_critter_bunny'))))),
    ('critter_bunny_loot', loot_table([fixed_drop('coin', 5)], [])),
    ('habitat_meadow', critter_habitat('icon_habitat_meadow', 'meadow_xp', [0, 10],
                                       [('treat_seeds', 600, [('critter_bunny', expr('1'))])])),
    # An adventure site (heroes explore it an hour for coins) and a prized animal's pen.
    ('ruin_old_mill', ruin('ruin_old_mill_loot', 3600, 0, 1, prefab='Ruins/ruin_old_mill')),
    ('ruin_old_mill_loot', loot_table([fixed_drop('coin', 20)], [])),
    ('ruin_prized_cow', ruin('ruin_prized_cow_loot', 3600, 1, 1, [(0, 0), (1, 100), (2, 300)], 'Ruins/ruin_prized_cow')),
    # A farmhand to send out, sold in the market for 5 cash.
    ('hero_rosie', hero('icon_hero_rosie', 'Prefabs/Heroes/Hero', 'Prefabs/Heroes/HeroCharacter', 'Prefabs/Heroes/HeroCharacter',
                        'hero_house', [('cash', 5)], 'Prefabs/UI/Market/MarketCardHero')),
    # The farmhands' house, fixed on the new farm (ProtoHeroHouse, 231 under ProtoMarketItem: 2 icon,
    # 3 prefab, 25 heroTypes, 30 isTempHero: a tap opens its dialog by type), and that dialog.
    ('hero_house', market(msg((231, msg((2, 'icon_hero_house'), (3, 'Buildings/hero_house'), (25, [msg((1, 0))]),
                                            (30, True)))), None, [], 1, show_in_market=False)),
    ('SVUIManagerListInfo@hero_house', ui_manager_data([('HeroHouseDialog', 'Prefabs/UI/HeroHouseDialog'),
                                                            ('PremiumPurchaseConfirm', 'Prefabs/UI/PremiumPurchaseConfirm')])),
    # The dialog a prized animal's rewards are collected in; the dialog its pen's tap opens and the
    # mastery help that dialog's help button opens.
    ('SVUIManagerListInfo', ui_manager_data([('PrizedAnimalCollect', 'Prefabs/UI/PrizedAnimalCollect'),
                                             ('PrizedAnimalDialog', 'Prefabs/UI/PrizedAnimalDialog'),
                                             ('PrizedAnimalHelp', 'Prefabs/UI/PrizedAnimalHelp')])),
    ('ruin_prized_cow_loot', loot_table([fixed_drop('coin', 30), fixed_drop('mastery', 100)], [])),
    # The crop plot (the FarmPlot setting's 'plot'): a mill of the crops' group, on the new
    # farm; the fast finish's cost curve over the minutes left (a * minutes^m + b, 1 up to the cap).
    ('plot', market(mill('Plots/plot', 'icon_plot', []), 'icon_plot', [('coin', 10)], 1, show_in_market=False,
                    group='Crop_Group')),
    ('SpeedupCurveCoefficientA', setting('1.0')),
    ('SpeedupCurveCoefficientB', setting('0.0')),
    ('SpeedupCurveCoefficientC', setting('0.0')),
    ('SpeedupCurveCoefficientM', setting('0.6')),
    ('SpeedupCurveMaxCost', setting('500')),
    # The adventures' fast finish (POI): its cost curve over the hours left (a * hours^m + b, times
    # the multiplier).
    ('SpeedupCurveCoefficients_Poi', setting('10.0;0.0;0.0;0.6')),
    ('SpeedupCurveMultiplier_Poi', setting('1')),
    # The storage dialogs the silo and the barn open by name.
    ('SVUIManagerListInfo@storage', ui_dialog_list(['Prefabs/Storage/Silo-New', 'Prefabs/Storage/Barn-New'])),
    # The forager's dialog.
    ('SVUIManagerListInfo@dialogs', ui_manager_data([('HirableForagerDialog', 'Prefabs/UI/HirableForagerDialog'),
                                                         ('CritterBuyTreatsDialog', 'Prefabs/UI/CritterBuyTreatsDialog'),
                                                         ('CraftingDialog', 'Prefabs/Crafting/CraftingDialog')])),
    # The critter center, fixed on the new farm (it holds the habitats), its dialog and the photo album.
    ('critter_center', msg((218, msg((2, 'Buildings/critter_center'), (8, 1))))),
    ('SVUIManagerListInfo@critters', ui_manager_data([('CritterCenterDialog', 'Prefabs/UI/CritterCenterDialog'),
                                                          ('CritterCollectionDialog', 'Prefabs/UI/CritterCollectionDialog'),
                                                          ('CrittersEUMOTD', 'Prefabs/UI/CrittersEUMOTD'),
                                                          ('CritterEURewardDialog', 'Prefabs/UI/CritterEURewardDialog')])),
    # Before it opens by itself, the center's early unlock: its price, and the feed it brings.
    ('CrittersEUCost', setting('10')),
    ('Critter_Habitat_Feed_Silver', item('icon_feed_silver')),
    ('Critter_Habitat_Feed_Gold', item('icon_feed_gold')),
    # The kitchen's good: bread from 2 wheat in ten minutes (ProtoInventoryItem: 3 purchaseCosts,
    # the ingredients; 15 icon; 16 showInBarn; 19 source1, the workshop; 22 creationTimeSeconds).
    ('bread', msg((110, msg((3, pair('wheat', 2)), (15, 'icon_bread'), (16, True), (19, 'workshop_kitchen'), (22, 600),
                                (26, 'weekly_challenge_crafting_loot'))))),
    # Quests and progression. A board of two slots whose first orders are scripted (2 wheat for 10 coins and 3 xp, then 1 corn, then 1 wheat), skips waiting a
    # minute; a quest that completes itself once 5 corn come in; an
    # achievement reached from the start; the returning-user daily drip (its settings and the
    # loot of the first band's days); the cross-promo reward's loot table.
    ('farm_orders', scripted_orderboard(expr('2'), expr('60'), [('farm_orders_1', 'wheat:2', 'coin:10,xp:3'),
                                                               ('farm_orders_2', 'corn:1', 'coin:5'),
                                                               ('farm_orders_3', 'wheat:1', 'coin:4')],
                                      [('wheat', SOURCE_CROP), ('corn', SOURCE_CROP)], ['order_schema'])),
    # The orders the boards generate: one crop task of 1 to 3 (of the crops the player's level
    # has), for a coin and the order loot (an item's value is its offer price times the global
    # multiplier; the crops have none).
    ('order_schema', order_schema([1, 1, 1], [1], 3, 0.25, 'order_loot')),
    ('order_loot', loot_table([fixed_drop('coin', 8), fixed_drop('xp', 2)], [])),
    ('GlobalItemValueMultiplier', setting('1')),
    ('quest_corn_delivery', quest_with_rewards('farming', [('quest_corn_delivery_task', 'quest_corn_delivery', RESOURCE_CHANGED, 'corn', 5)],
                                               [('coin', 25)], giver='granny')),
    # The achievements experiment: its default, variant 2, shows the castle keep's achievements tab
    # (variant 1, the control, hides it; variant 3 pays the achievements' other loot).
    ('tt_achievements', eos_experiment('Variant2', 'Variant1,Variant2,Variant3')),
    ('ach_first_farm', achievement('farm', 1, expr('100'), 'ach_first_farm_loot', icon='icn-achvmnt-001', reward_item='coin', steps=1,
                                        alt_loot='ach_first_farm_alt_loot')),
    # The next achievement of the farm group, from level 3: 10 corn sold (none yet), and the
    # castle keep dialog (its achievements tab) that the HUD button and the castle keep open.
    ('ach_corn_seller', achievement('farm', 2, expr('0'), 'ach_first_farm_loot', level_unlock=3, icon='icn-achvmnt-002',
                                        reward_item='coin', steps=10, alt_loot='ach_first_farm_alt_loot')),
    # The order board that stands on the new farm: a building showing farm_orders's orders.
    ('building_orderboard', msg((218, msg((2, 'Buildings/building_orderboard'), (8, 1))))),
    # The farmhouse and the barn the tutorial builds, in ruins on the new farm: two hours'
    # construction each, rushed for premium currency on the construction speed-up curve.
    ('Farmhouse_01', building('Buildings/Farmhouse_01', 1, 7200)),
    ('Barn_01', building('Buildings/Barn_01', 1, 7200)),
    # The tutorial, in three phases, each an FTUE quest whose start actions are its own
    # steps and whose task is its result, the next starting once it completes (spawnsFrom): a
    # tutorial left mid-way (the quit saves) goes on at the next start from its running phase's
    # first step. A new game starts the first (isFTUE, autoStart), and the forced flow
    # (ForcedQuestZaldeLin) leads the player's taps: once the first-time intro has played and no
    # dialog waits, a message; wheat planted on the two plots
    # (Plot_01, Plot_02: a forced tap each, then the seed dragged on; the tutorial gives the seeds
    # and their coins), grown at once, harvested the same way (both harvests end the phase); then
    # the farmhouse's construction rushed from its site's prompt, then the barn's (the tutorial
    # gives the premium currency, 'cash', the rush costs; each built ends its phase; each of these
    # phases first waits 2 s, as a site's first stage, the time a rush pays, starts 1.5 s after
    # its construction: a phase restored at the load waits for it). The last
    # phase's end clears the tutorial's state (FTUEManager): the message goes, the game is back in play.
    ('FTUE_PHASE1_Farm', ftue_quest('ftue_farm', [('FTUE_PHASE1_Farm_harvest', 'FTUE_PHASE1_Farm', CROP_COMPLETED_EVENT, 'crop_wheat', 2)],
                                    [('WaitForFirstTimeIntroAction',),
                                     ('WaitForAllDialogsClosedAction',),
                                     ('SpeechBubbleExperimentAction', 'FTUE_Welcome', 'hero_rosie', None, 'FTUE_Welcome'),
                                     ('EnsureMinimumResource', 'currency', 'coin', '10'),
                                     ('EnsureMinimumResource', 'currency', 'wheat', '2'),
                                     ('ForcePlantAllPlots', 'crop_wheat', '0,0'),
                                     ('SetGenericCrop', 'Plot_01', 'crop_wheat'),
                                     ('SetGenericCrop', 'Plot_02', 'crop_wheat'),
                                     ('ForceHarvestAllPlots', 'crop_wheat', '0,0')])),
    ('FTUE_PHASE1_Farmhouse', ftue_quest('ftue_farm', [('FTUE_PHASE1_Farmhouse_built', 'FTUE_PHASE1_Farmhouse', BUILDING_CONSTRUCTION_COMPLETE, 'Farmhouse_01', 1)],
                                         [('WaitForSecondsAction', '2'),
                                          ('WaitForAllDialogsClosedAction',),
                                          ('SpeechBubbleExperimentAction', 'FTUE_Build', 'hero_rosie', None, 'FTUE_Build'),
                                          ('EnsureMinimumResource', 'currency', 'cash', '10'),
                                          ('ForceFastFinishAction', 'Construction_Farmhouse_01')],
                                         spawns_from='FTUE_PHASE1_Farm')),
    ('FTUE_PHASE1_Barn', ftue_quest('ftue_farm', [('FTUE_PHASE1_Barn_built', 'FTUE_PHASE1_Barn', BUILDING_CONSTRUCTION_COMPLETE, 'Barn_01', 1)],
                                    [('WaitForSecondsAction', '2'),
                                     ('WaitForAllDialogsClosedAction',),
                                     ('EnsureMinimumResource', 'currency', 'cash', '10'),
                                     ('ForceFastFinishAction', 'Construction_Barn_01')],
                                    spawns_from='FTUE_PHASE1_Farmhouse')),
    ('SVUIManagerListInfo@ftue', ui_manager_data([], ['Prefabs/UI/FTUE/FTUE-Dialog-a'])),
    ('SpeedupCurveCoefficients_Construction', setting('1.0;0.0;0.0;0.6')),
    ('SpeedupCurveMultiplier_Construction', setting('1')),
    ('SVUIManagerListInfo@progression', ui_manager_data([('CastleKeepDialog', 'Prefabs/UI/CastleKeepDialog'),
                                                 ('WelcomeWagonDialog', 'Prefabs/UI/WelcomeWagonDialog'),
                                                 ('MidLevelDialog', 'Prefabs/UI/MidLevelDialog')],
                                                ['Prefabs/UI/LevelUpPopup', 'Prefabs/UI/TOSLevelUpPopup'])),
    # The level-up dialog of level 2: what the level unlocks, and 5 wheat awarded.
    ('levelup_2', custom_level_up_dialog(2, 'levelup_2_loot')),
    ('levelup_2_loot', loot_table([fixed_drop('wheat', 5)], [])),
    # The mid-level dialog: 60 xp on the way to level 2 awards 4 corn
    # (ProtoCustomMidLevelDialog 233: 2 xpRequirement, 3 lootTableId; the encouragement tuning 1
    # takes the first loot table).
    ('midlevel_60', msg((233, msg((2, 60), (3, 'midlevel_60_loot'))))),
    ('midlevel_60_loot', loot_table([fixed_drop('corn', 4)], [])),
    # The next level's preview, opened by a tap on the HUD's level bar.
    ('SVUIManagerListInfo@levelup', ui_manager_data([('XPLevelUpInfoDialog', 'Prefabs/UI/XPLevelUpInfoDialog'),
                                                        ('MasteryLevelUp', 'Prefabs/UI/MasteryLevelUp')])),
    # Mastery: the item of the mastery points a prized animal's tend gives (the cow's
    # collect dialog shows it).
    ('mastery', item('icon_mastery')),
    ('MidLevelEncouragementTuning', setting('1')),
    ('ach_first_farm_loot', loot_table([fixed_drop('coin', 10)], [])),
    ('ach_first_farm_alt_loot', loot_table([fixed_drop('coin', 20)], [])),
    # A dynamic quest series of farm quests: one story (its reward a loot table) over one task (3
    # wheat); the difficulty tuning under its prefix, the lengths of its quest and task histories
    # and its recent content's level range.
    # Two stories, so that the quest after the first takes the other one (a story history of one
    # quest; no task history: the next quest asks for eggs again); a completed quest stays shown
    # for its hour. The first harvest's quest opens its quest once collected.
    ('dq_farm_series', dynamic_quest_series([('dq_farm_quest', 'dq_farm_loot'), ('dq_farm_quest_b', 'dq_farm_loot')], 3600,
                                            ['dq_farm_quest_history', 'dq_farm_task_history', 'dq_farm_level_range'],
                                            [('dq_task_farm_eggs', 1)], 'dq_farm_', giver='granny')),
    ('dq_task_farm_eggs', dynamic_quest_task(['animals'], RESOURCE_CHANGED, 'eggs', expr('2'))),
    ('dq_farm_DifficultyMultiplier', tuning(expression=expr('1'))),
    # The game's default board (the dynamic quests read its orders): one order, 1 corn for 5 coins.
    ('Default_Orderboard_01', scripted_orderboard(expr('1'), expr('60'), [('default_board_1', 'corn:1', 'coin:5')])),
    ('dq_farm_quest_history', setting('1')),
    ('dq_farm_task_history', setting('0')),
    ('dq_farm_level_range', setting('5')),
    ('dq_task_wheat', dynamic_quest_task(['farming'], RESOURCE_CHANGED, 'wheat', expr('3'))),
    ('dq_farm_loot', loot_table([fixed_drop('coin', 10)], [])),
    # More farm tasks (two more crops; eggs, milk and wool from the animals), and a task whose amount
    # is its base 5 times 1.5, under a cap of 12, in a series twice as hard.
    ('dq_task_corn', dynamic_quest_task(['farming'], RESOURCE_CHANGED, 'corn', expr('2'))),
    ('dq_task_carrot', dynamic_quest_task(['farming'], RESOURCE_CHANGED, 'carrot', expr('2'))),
    ('dq_task_eggs', dynamic_quest_task(['animals'], RESOURCE_CHANGED, 'egg', expr('2'))),
    ('dq_task_milk', dynamic_quest_task(['animals'], RESOURCE_CHANGED, 'milk', expr('2'))),
    ('dq_task_wool', dynamic_quest_task(['animals'], RESOURCE_CHANGED, 'wool', expr('2'))),
    ('dq_task_hay', dynamic_quest_task(['farming'], RESOURCE_CHANGED, 'hay', expr('5'), expr('1.5'), expr('12'))),
    ('dq_hard_DifficultyMultiplier', tuning(expression=expr('2'))),
    ('RUXDailyDripTotalDays', setting('5')),
    ('RUXDailyDripComponentEnabled', setting('1')),
    ('RUXNumMaxCanStartDailyDripExperience', setting('1')),
    ('RUXQuestComponentEnabled', setting('0')),
    ('RUXNumMaxCanStartQuestExperience', setting('0')),
    ('RUXNumQuestUntilReactivate', setting('3')),
    ('RUXOrderboardReplacementRatio', setting('0.5')),
    ('RUX_level_1_to_9_day1', loot_table([fixed_drop('coin', 30)], [])),
    ('RUX_level_1_to_9_day2', loot_table([fixed_drop('cash', 2)], [])),
    # The daily drip's card: the returning player's message of the day, opened by the
    # game on the next day's return (RUXManager); shown among the cards only to the RUX experiment.
    ('MOTD_RUX', msg((216, msg((2, 'tt_rux_onoff'), (3, [1]), (4, 1), (6, 'Prefabs/UI/Motd/RUXMOTD'), (10, GENERIC_INTRO))))),
    ('fvce_xpromo_reward', setting('xpromo_reward')),
    ('xpromo_reward', loot_table([fixed_drop('cash', 3)], [])),
    # Cross-promo rewards: the shared rewards' card (MotdCardType.VilleRewards, 43), opened by
    # the HUD's shared rewards button; the redeem, grant and cross-promotion reward dialogs.
    ('motd_ville_rewards', motd('Prefabs/UI/Motd/SharedRewardOnBoard', 43, 1, 0)),
    ('SVUIManagerListInfo@xpromo', ui_manager_data([('SharedRewardRedeemDialog', 'Prefabs/UI/SharedRewards/SharedRewardRedeemDialog'),
                                                        ('SharedRewardGrantDialog', 'Prefabs/UI/SharedRewards/SharedRewardGrantDialog'),
                                                        ('XPromoRewardDialogViewModel', 'Prefabs/UI/SharedRewards/XPromoRewardDialog')])),
    # Settings the start reads. The level cap (PlayerManager, SVLevelManager): the highest of
    # the levels above. The local notifications' tier limits and floors and their batch time
    # buckets (every tier takes the default buckets), as LocalNotificationManager's own starting values.
    ('MaxLevel', setting('9')),
    ('LocalNotifTierLimits', setting('-1,-1,-1,1,3,3,3,3,1,-1')),
    ('LocalNotifTierFloors', setting('180,300,300,300,300,300,300,300,300,64800')),
    ('DefaultBatchTimeBuckets', setting('1800,5400,10800')),
    ('LocalNotifBatchTimeBuckets', setting('-;-;-;-;-;-;-;-;-;-')),

    # ---- Events and leaderboards: a weekly challenge (tiers 100/200/300 points a week), a
    # leaderboard event, and a Connect-4 event with one phase and one 4x4 offer set of wheat and corn.
    ('wc_points', item('icon_wc_points')),
    ('event_points', item('icon_event_points')),
    # The Connect-4 set's prize box: opened in its own dialog (version 2 prize boxes), it rolls
    # its loot table once.
    ('connect4_prize_box', msg((110, msg((15, 'icon_prize_box'), (83, 'connect4_prizebox'), (84, True))))),
    ('connect4_prizebox', prize_box(['connect4_prizebox_loot'], [1], dialog='PrizeBoxV2Connect4Dialog',
                                    prefab='Prefabs/UI/Events/Connect4PrizeBox')),
    ('connect4_prizebox_loot', loot_table([fixed_drop('coin', 15), fixed_drop('wheat', 3)], [])),
    ('WeeklyChallenge_1', weekly_challenge(expr('0'), expr('2000000000'), 7 * 86400, 'wc_points',
                                           [(expr('100'), [1, 2, 3])],
                                           tournaments=[('wc_tournament', '', 'weekly_tournament', TOURNAMENT_REEL)], intro_quest='wc_intro',
                                           temp_buildings=['Weekly_Challenge_Cart_01'], gem_dialog='WeeklyChallengeMain')),
    # The weekly challenge's points come with crafted goods (a good's crafting loot, 26 craftingLoot:
    # bread's gives 50).
    ('weekly_challenge_crafting_loot', loot_table([fixed_drop('wc_points', 50)], [])),
    # The weekly challenge's cart on the farm (Resources/NewGame/NewFarm.json).
    ('wc_cart', market(decoration('icon_wc_cart', 'Prefabs/Events/WeeklyCart'), 'icon_wc_cart', [], 1, show_in_market=False)),
    # The weekly challenge's tutorial ends with the week's first points; its intro card.
    ('wc_intro', paid_quest('weekly_intro', [('wc_intro_task', 'wc_intro', RESOURCE_CHANGED, 'wc_points', 1, 0)], False, True)),
    ('wc_intro_motd', motd('Prefabs/UI/Events/WeeklyIntroCard', EVENT_INTRO, 1, 0)),
    # The leaderboard event's bonus chest: a quest (gain 5 corn) whose reward the player collects.
    ('leaderboard_event', leaderboard_event(expr('0'), expr('2000000000'), 'event_points',
                                                bonus_quests=[('lb_bonus', 'lb_bonus_reward', False, 1)],
                                                stages=['weekly_tournament'], gem_dialog='LeaderboardMain',
                                                temp_buildings=['lb_building'])),
    # The leaderboard event's building on the farm (Resources/NewGame/NewFarm.json).
    ('lb_building', market(decoration('icon_lb_building', 'Prefabs/Events/LeaderboardBuilding'), 'icon_lb_building', [], 1,
                               show_in_market=False)),
    ('lb_bonus', paid_quest('leaderboard_bonus', [('lb_bonus_task', 'lb_bonus', RESOURCE_CHANGED, 'corn', 5, 0)], True)),
    ('lb_bonus_reward', loot_table([fixed_drop('coin', 30)], [])),
    ('connect4', connect4_event(expr('0'), expr('2000000000'), [('c4_phase1', 'c4_phase1_quest', 'c4_phase1_reward')],
                                    ['c4_set1'], 'event_points',
                                    [('event_points', 50, 'connect4_prize_box'), ('event_points', 120, 'connect4_prize_box'),
                                     ('event_points', 200, 'connect4_prize_box')],
                                    order_board_dialog='Connect4Main', gem_dialog='Connect4Main', intro_quest='c4_intro')),
    # The Connect-4 event's tutorial ends with the first points from a sold offer.
    ('c4_intro', paid_quest('connect4_intro', [('c4_intro_task', 'c4_intro', RESOURCE_CHANGED, 'event_points', 1, 0)], False, True)),
    # The events' intro cards (MotdCardType.EventIntro), shown from the HUD's event buttons.
    ('c4_intro_motd', motd('Prefabs/UI/Events/Connect4IntroCard', EVENT_INTRO, 1, 0)),
    ('SVUIManagerListInfo@events', event_ui([],
                                                ['Prefabs/UI/Events/Connect4Main', 'Prefabs/UI/Events/CraftingMain',
                                                 'Prefabs/UI/Events/CraftingReward', 'Prefabs/UI/Events/EventBoardDialog',
                                                 'Prefabs/UI/Events/LeaderboardMain', 'Prefabs/UI/Events/ThemedContentMain',
                                                 'Prefabs/UI/Events/CoopMain', 'Prefabs/UI/Events/PrizeBoxV2Connect4Dialog'])),
    # A running theme of one phase (gain 30 corn, or complete it now for 6 cash; it pays 20 coins), shown from the HUD.
    ('theme', themed_content('theme_name', expr('0'), expr('2000000000'), [('theme_phase1', 'icon_theme_phase1')])),
    ('theme_phase1', paid_quest('theme', [('theme_task1', 'theme_phase1', RESOURCE_CHANGED, 'corn', 30, 6)], True,
                                    rewards=[('coin', 20)])),
    ('c4_phase1_quest', quest('connect4', [('c4_phase1_task', 'c4_phase1_quest', RESOURCE_CHANGED, 'event_points', 500)],
                                  auto_start=False)),
    # The Connect-4 phase's reward, shown on the board.
    ('c4_phase1_reward', loot_table([fixed_drop('coin', 50)], [])),
    ('c4_set1', connect4_offer_set(20, 600, 10,
                                       [('c4_o%d' % n, 'wheat' if n % 2 == 0 else 'corn', 2, 5, 10, 2) for n in range(16)])),
    # A crafting event of two phases (wheat, then corn), its intro quest (gain a wheat) and a
    # bonus quest; an event board event counting corn.
    ('crafting', crafting_event(expr('0'), expr('2000000000'),
                                    [('cr_phase1', 'cr_reward', 'cr_phase1_quest'),
                                     ('cr_phase2', 'cr_reward', 'cr_phase2_quest')],
                                    intro_quest='cr_intro', bonus_quests=[('cr_bonus', 'cr_reward', False)],
                                    end_quest='cr_end', gem_dialog='CraftingMain', reward_dialog='CraftingReward')),
    # The crafting event's end sequence ends with the next wheat gained.
    ('cr_end', paid_quest('crafting_end', [('cr_end_task', 'cr_end', RESOURCE_CHANGED, 'wheat', 1, 0)], False, True)),
    ('cr_intro_motd', motd('Prefabs/UI/Events/CraftingIntroCard', EVENT_INTRO, 1, 0)),
    ('cr_intro', paid_quest('crafting', [('cr_intro_task', 'cr_intro', RESOURCE_CHANGED, 'wheat', 1, 0)], False, True)),
    ('cr_phase1_quest', paid_quest('crafting', [('cr_phase1_task', 'cr_phase1_quest', RESOURCE_CHANGED, 'wheat', 20, 10)], False)),
    ('cr_phase2_quest', paid_quest('crafting', [('cr_phase2_task', 'cr_phase2_quest', RESOURCE_CHANGED, 'corn', 20, 10)], False)),
    ('cr_bonus', paid_quest('crafting_bonus', [('cr_bonus_task', 'cr_bonus', RESOURCE_CHANGED, 'flour', 5, 0)], True)),
    ('cr_reward', loot_table([fixed_drop('coin', 25)], [])),
    ('event_board_quests_event', event_board_event(1, expr('0'), expr('2000000000'), 'event_board_quests_quest', [10, 40, 50],
                                                   'EventBoard_CornTitle', 'EventBoard_CornDescription', 'icon_event_board')),
    # The event board on the farm (Resources/NewGame/NewFarm.json), which the HUD's event board
    # button pans to; its button shows while the expression holds.
    ('event_board', market(decoration('icon_event_board', 'Prefabs/Events/EventBoard'), 'icon_event_board', [], 1,
                               show_in_market=False)),
    ('EventBoardHUDIconExpression', setting(expression=expr('1'))),
    ('event_board_quests_quest', paid_quest('event_board_quests', [('event_board_quests_task', 'event_board_quests_quest', RESOURCE_CHANGED, 'corn', 100, 0)], True)),
    # The co-op challenge's first goal: days times points a day times members.
    ('NumDays', setting('3')),
    ('PointsPerDay', setting('10')),
    # A co-op event of two challenges (40 coins for each won); its intro quest asks the player to
    # join a co-op, and the runtime setting coop_challenge names the challenge the co-op is on.
    ('coop', coop_event(expr('0'), expr('2000000000'),
                            [('coop_c1', expr('0'), expr('2000000000'), 'coop_reward', 3, 'CoopHarvest'),
                             ('coop_c2', expr('0'), expr('2000000000'), 'coop_reward', 3, 'CoopHarvest2')],
                            [('coop_theme', 'coop_merchant')], 'eventPoints', 'coop_challenge',
                            intro_quest='coop_intro', gem_dialog='CoopMain')),
    ('coop_intro_motd', motd('Prefabs/UI/Events/CoopIntroCard', EVENT_INTRO, 1, 0)),
    # The co-op's points: sold offers pay them in the currency, from which the co-op's merchant
    # moves them to the player's eventPoints inventory (under the event's id).
    ('eventPoints', item('icon_coop_points')),
    # The co-op challenge's merchant (its theme's): two offers of 10 points each, from the goods of
    # the player's level (four at level 1, so a sold offer always has a replacement).
    ('coop_merchant', coop_merchant(2, [('coop_merchant', 'wheat', 50, 2, 100),
                                            ('coop_merchant', 'nails', 50, 5, 100),
                                            ('coop_merchant', 'jam', 50, 5, 100),
                                            ('coop_merchant', 'cheese', 50, 5, 100),
                                            ('coop_merchant', 'corn', 50, 5, 100),
                                            ('coop_merchant', 'flour', 50, 5, 100)])),
    # The event merchant's offer tuning, per event (<event id>_<name>): offers of 10 points, stacks
    # of at most 20 and a barn's worth, an hour to four to fill.
    ('coop_EventOffer_MaxStackTimeToComplete', tuning(expression=expr('600'))),
    ('coop_EventOffer_MaxStackCap', tuning(expression=expr('20'))),
    ('coop_EventOffer_MedianLimit', tuning('100')),
    ('coop_EventOffer_SmallestOrderEPMin', tuning(expression=expr('10'))),
    ('coop_EventOffer_SmallestOrderEPMax', tuning(expression=expr('10'))),
    ('coop_EventOffer_EventPointsToVMedianRatio', tuning(expression=expr('10'))),
    ('coop_EventOffer_VRangeToVMedianRatio', tuning(expression=expr('2'))),
    ('coop_EventOffer_BarnCapPercent', tuning(expression=expr('100'))),
    ('coop_EventOffer_TargetRetryPercent', tuning(expression=expr('50'))),
    ('coop_EventOffer_MinStackTimeToComplete', tuning(expression=expr('60'))),
    ('coop_EventOffer_FinalTimeCap', tuning(expression=expr('240'))),
    ('coop_EventOffer_ExtraTimePercentage', tuning(expression=expr('0'))),
    ('coop_reward', loot_table([fixed_drop('coin', 40)], [])),
    ('coop_intro', paid_quest('coop', [('coop_intro_task', 'coop_intro', JOIN_ALLIANCE, None, 1, 0)], False, True)),
    # ---- end of events and leaderboards
    # The world grid (eight cells of tileSize (above) to a plot), land expansion and its
    # parts.
    ('tilesPerExpansion', setting('8')),
    # The world's one map zone (ProtoMapZone 119: 4 isActive, 5/6 the first cell's x and y, 7/8 its
    # cells across): four plots each way around the origin, the world edges placement keeps to.
    ('world_zone', msg((119, msg((4, True), (5, -32), (6, -32), (7, 64), (8, 64))))),
    ('FirstExpansionUnlockLevel', setting('1')),
    ('AsymPartRare_exp_setting', setting('deed')),
    ('AsymPartUncommon_exp_setting', setting('mallet')),
    ('AsymPartCommon_exp_setting', setting('stake')),
    ('deed', item('icon_deed', show_in_barn=True, seafaring=(1, 5, 10, 30))),
    ('mallet', item('icon_mallet', show_in_barn=True, seafaring=(1, 5, 10, 30))),
    ('stake', item('icon_stake', show_in_barn=True, seafaring=(1, 5, 10, 30))),
    ('expansion_loot', loot_table([fixed_drop('xp', 5)], [])),
    # The home plot (owned from the start) and the plots beside it, bought with coins and parts
    # (ids "x,y" south of the sea sectors' "0,0" and "1,0").
    ('0,-1', land_expansion('expansion_loot', hero='purchased')),
    ('1,-1', land_expansion('expansion_loot', 1, 10, parts=(1, 1, 2), enforce_adjacency=True)),
    ('0,-2', land_expansion('expansion_loot', 3, 50, parts=(1, 2, 3), enforce_adjacency=True)),
    # A plot beside neither: a tap on it tells the player it must border their land.
    ('1,-2', land_expansion('expansion_loot', 3, 50, parts=(1, 2, 3), enforce_adjacency=True)),
    # The rocks a new plot comes with (one each), cleared with an axe.
    ('LandExpansionObstaclesCount', setting('1')),
    ('LandExpansionObstaclesCostVarianceRange', setting('2')),
    ('axe', item('icon_axe', show_in_barn=True, seafaring=(1, 5, 10, 30))),
    ('obstacle_loot', loot_table([fixed_drop('xp', 2)], [random_drop('coin', 5, 0.5)])),
    ('obstacle_rock', market(obstacle('Obstacles/obstacle_rock', 'axe', 1, 'obstacle_loot', 1, True, True),
                             'icon_rock', [], 1, show_in_market=False)),
    # The dialog a tap on a plot not yet bought opens (the land expansion dialog inside the locked panel).
    ('SVUIManagerListInfo@world', ui_manager_data([('GenericLockedPanel', 'Prefabs/UI/GenericLockedPanel')])),
    # A shed in ruins on the new farm: a tap on its construction site rebuilds it and pays its
    # construction loot.
    ('building_shed', msg((218, msg((2, 'Buildings/building_shed'), (8, 1), (6, 'shed_loot'))))),
    ('shed_loot', loot_table([fixed_drop('xp', 3)], [])),
    # A hay bale on the new farm, a decoration edit mode stores on the back porch.
    ('deco_haybale', backporch_decoration('icon_haybale', 'Decorations/deco_haybale', [('coin', 20)], 1, 4)),
    # ---- Social: the leaderboards are on from the start, with one weekly board of players
    # (leagues stay off: every player is in the open league).
    ('Leaderboard_OnOff', setting('1', expr('1'))),
    ('Leaderboard_UnlockLevel', setting('0')),
    # The league's rewards by placement (the week's reward; the save of the week's
    # period reads them): the first place's, and the last place's for every other placement.
    ('weekly_first_loot', loot_table([fixed_drop('coin', 100)], [])),
    ('weekly_rest_loot', loot_table([fixed_drop('coin', 10)], [])),
    ('open_league', real_league('open', 30, [('weekly_first', 1, 'weekly_first_loot'),
                                                 ('weekly_rest', 30, 'weekly_rest_loot')])),
    ('weekly_tournament', real_leaderboard('weekly', 'open_league', 1, 7 * 86400, 7 * 86400, 60)),
    # The weekly challenge's main dialog (its GemDialog, opened by name): the week's tournament board.
    ('SVUIManagerListInfo@tournament', event_ui([], ['Prefabs/UI/Events/WeeklyChallengeMain'])),
    # ---- Social boosts: one scroll that raises wheat's sell price for the alliance, the
    # bottle of scrolls the boosts panel sells (a prize box that opens into the scroll, shown by the
    # boosts' collect dialog) and the
    # manager's data; the feature switch tt_socialboosts_onoff reads as on (the control variant).
    ('SocialBoostsBottleCostMultiplier', setting('1')),
    ('SocialBoosts_TargetDuration', setting('3600')),
    ('BoostConfigExpiringThreshholdMultiplier', setting('0.1')),
    ('sell_wheat_template', boost_template(SELL_COINS, [('amount', '20')])),
    ('BoostScroll_SellWheat', item('icon_boost_scroll')),
    ('boost_sell_wheat', boost_config('BoostScroll_SellWheat', 'wheat', 'sell_wheat_template',
                                          [('itemId', 'wheat')], 3600, 0, 'icon_boost_sell')),
    ('BoostBottle_Common', prize_box_item('icon_boost_bottle', 'boost_bottle_box')),
    ('boost_bottle_box', prize_box(['boost_bottle_loot'], [1], 'SocialBoostsCollect', 'Prefabs/Props/BoostBottle')),
    ('boost_bottle_loot', loot_table([fixed_drop('BoostScroll_SellWheat', 1)], [])),
    ('Social_Boost_Manager', social_boost_manager([('BoostBottle_Common', 'coin', expr('10'), 3600, 1, 1)], 1)),
    ('SVUIManagerListInfo@boosts', ui_manager_data([('SocialBoostBuyConfirmViewModel', 'Prefabs/UI/SocialBoostBuyConfirm'),
                                                       ('SocialBoostBuyViewModel', 'Prefabs/UI/SocialBoostBuy'),
                                                       ('BuyThroughDialog', 'Prefabs/UI/BuyThroughDialog')],
                                                      ['Prefabs/UI/SocialBoostBuy', 'Prefabs/UI/SocialBoostsCollect'])),
    # The social dialogs: the social center (the HUD's social button, the mailbox), a player's
    # profile, the invite dialogs (friend codes), the screenshot dialog (the HUD's camera button), the
    # community dialog (the castle keep's chat, the boosts' and co-op's openers).
    ('SVUIManagerListInfo@social', ui_manager_data([('SocialCenterDialog', 'Prefabs/UI/SocialCenterDialog'),
                                                       ('RichProfileDialog', 'Prefabs/UI/RichProfileDialog'),
                                                       ('Invitesv2_InviteFriendsDialogViewModel', 'Prefabs/UI/Invitesv2_InviteFriendsDialog'),
                                                       ('SocialCenterInviteFriendsViewModel', 'Prefabs/UI/SocialCenterInviteFriendsDialog'),
                                                       ('TakeScreenshotDialog', 'Prefabs/UI/TakeScreenshotDialog'),
                                                       ('ScreenShotShareViewModel', 'Prefabs/UI/ScreenShotShare'),
                                                       ('PostTweetDialog', 'Prefabs/UI/PostTweetDialog'),
                                                       ('CommunityDialog', 'Prefabs/UI/CommunityDialog'),
                                                       ('AllianceV2ManagerDialog', 'Prefabs/UI/AllianceV2ManagerDialog')])),
    # The alliance chat's helping-hand dialog: a help request's help button opens it by type.
    ('SVUIManagerListInfo@chat', ui_manager_data([('HelpingHandDialog', 'Prefabs/UI/HelpingHandDialog')])),
    # ---- Social gifts: a gift waits a week unseen and three days once seen; a
    # player sends the same player one gift a day; the game asks for its gifts every five minutes.
    ('SocialGift_UnseenExpirySeconds', setting('604800')),
    ('GiftingExpirySeconds', setting('259200')),
    ('SocialGift_Cooldown', setting('86400')),
    ('FetchSocialGiftsInterval', setting('300')),
    # The gift the social center's sunshine tab sends (the speed seed), to at most fifty friends a send.
    ('speedseed', item('icon_speedseed')),
    # The mailbox's first tap from the gifting level opens the speed seed intro, whose close grants
    # the starting speed seeds.
    ('GiftingInitialSpeedSeedGrant', setting('3')),
    ('SVUIManagerListInfo@speed_seed', ui_manager_data([('SpeedSeedIntroDialog', 'Prefabs/UI/SpeedSeedIntroDialog')])),
    ('MaxSimultaneousSocialGiftSends', setting('50')),
    # The players the game keeps data of (friends, and other players met: a gift's sender), and how
    # often the friends' data is read again.
    ('FriendDataLimit', setting('300')),
    ('AnonFriendDataLimit', setting('100')),
    ('RefreshFriendBlobsPeriodSeconds', setting('600')),
    # Other players' summaries (name, level, picture) are read fifty a request.
    ('GetGameDataBatchSize', setting('50')),
    # The social buildings on the new farm: the mailbox, the castle keep, the birdhouse.
    ('mailbox', market(decoration('icon_mailbox', 'Social/mailbox'), 'icon_mailbox', [], 1, show_in_market=False)),
    ('castle_keep', market(decoration('icon_castle_keep', 'Social/castle_keep'), 'icon_castle_keep', [], 1, show_in_market=False)),
    ('twitter_birdhouse', market(decoration('icon_birdhouse', 'Social/twitter_birdhouse'), 'icon_birdhouse', [], 1, show_in_market=False)),
    # The beach club, the alliance's club house (the boosts panel's way to the club pans to it).
    ('beach_club', market(decoration('icon_beach_club', 'Social/beach_club'), 'icon_beach_club', [], 1, show_in_market=False)),
    # The screenshot's share panel: on; the picture is saved as screenshot.png before it is shared.
    ('sharePanelEnabled', setting(expression=expr('1'))),
    ('ScreenshotSaveFileName', setting('screenshot')),
    # The birdhouse's tweets: the package of no experiment, one tweet; Twitter opens at level 9.
    # Its story button posts the package's Facebook story (FacebookStoryManager), up to five a day.
    ('twitter_package', twitter_package([('Tweet_VisitMyFarm', 'https://social.example/farm', 'tweet_farm.png')], cogs='Misc_visit_farm')),
    ('Misc_visit_farm', facebook_object('visit', 'farm', 'story_farm.png')),
    ('COGSDailyLimit', setting('5')),
    ('level_6', level(6, 1500, 4)),
    ('level_7', level(7, 2100, 4)),
    ('level_8', level(8, 2800, 5)),
    ('level_9', level(9, 3600, 5)),
    # ---- end of social
    # ---- Visits: the speed seeds a player uses on neighbours' farms (up to three, refilled
    # after the cooldown) and what each used seed pays out back home, more for the last one.
    ('speedseedvisit', msg((110, msg((15, 'icon_speedseed'), (49, 3))))),
    ('SpeedSeedVisitAward1', setting('speedseed_award')),
    ('SpeedSeedVisitAwardAllSpent', setting('speedseed_award_last')),
    ('speedseed_award', loot_table([fixed_drop('coin', 5)], [])),
    ('speedseed_award_last', loot_table([fixed_drop('coin', 20)], [])),
    # ---- end of visits
    # ---- The shell: the shared dialogs the game's features open (the out-of-resource buy-through, the
    # social network connect wait).
    ('SVUIManagerListInfo@shared_dialogs', ui_manager_data([('OutOfResourceDialog', 'Prefabs/UI/OutOfResourceDialog'),
                                                       ('NetworkConnectingDialog', 'Prefabs/UI/NetworkConnectingDialog')])),
    # ---- end of the shell
    # ---- Sign-in: the friends picker the Facebook requests open (MFSMainDialog, by type) and the
    # connect prompt without a Facebook session (FriendsConnectDialog, by type).
    ('SVUIManagerListInfo@facebook_requests', ui_manager_data([('MFSMainDialog', 'Prefabs/UI/MFSMainDialog'),
                                                               ('FriendsConnectDialog', 'Prefabs/UI/FriendsConnectDialog')])),
    # The account page's Facebook connect (ToggleActiveByExpression, negated) shows while signed out.
    ('FacebookAuthenticated', setting(expression=expr('0', 'isFacebookAuthenticated', '()'))),
    # ---- end of sign-in
    # ---- Save and cloud sync: the dialog a sync's conflict opens by name.
    ('SVUIManagerListInfo@cloudsync', ui_manager_data([], ['Prefabs/UI/Farm2CloudSyncResolveDialog'])),
    # ---- Settings and notifications: the settings dialog (the HUD's settings button) and the
    # notification settings it opens. The local notifications' caps: a day's notifications and those
    # scheduled at once (without them nothing past the first, lowest tier, is scheduled).
    ('SVUIManagerListInfo@settings', ui_manager_data([('GameSettingsDialog', 'Prefabs/UI/GameSettingsDialog'),
                                                          ('NotificationSettingsDialog', 'Prefabs/UI/NotificationSettingsDialog'),
                                                          ('PushNotifSoftPrompt', 'Prefabs/UI/PushNotifSoftPrompt')])),
    ('MaxLocalNotifsPerDay', setting('6')),
    ('MaxScheduledLocalNotifs', setting('24')),
    # ---- Experiments and analytics: the EOS experiment that shows the notification settings
    # (variant 1, the control, shows them).
    ('tt_ln_customization', eos_experiment('Variant1', 'Variant1,Variant2')),
    # The social center's gifts replace the Facebook gifting (variant 1, the default); players in
    # variant 0 gift speed seeds to their Facebook friends (the mailbox's community dialog).
    ('tt_social_trading_upgrade', eos_experiment('Variant1', 'Variant0,Variant1')),
]

def database(entries):
    """ProtoDatabase: 1 datas, one {1: id, 2: entry} message per entry."""
    return msg((1, [msg((1, entry_id), (2, entry)) for entry_id, entry in entries]))

def main():
    root = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
    path = os.path.join(root, 'Resources', 'ProtoDB', 'ProtoDB.bytes')
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(database(ENTRIES))
    print('%s: %d entries' % (os.path.relpath(path, root), len(ENTRIES)))

if __name__ == '__main__':
    main()
