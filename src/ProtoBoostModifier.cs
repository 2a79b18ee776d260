/*
 * Defines a protobuf-serialized boost modifier record and the factory that builds the matching
 * subclass from a config dictionary. CreateBoostModWithConfig picks a subclass by
 * BoostModifierType, stamps the type on it, then lets InitializeFromConfig read the shared id and
 * amount fields. The base lifecycle hooks do nothing. The ApplyModifier overloads hand the value
 * back unchanged and DoesApply answers false, so only subclasses that override them change any
 * value.
 */
using UnityEngine;
using System;
using ProtoBuf;
using System.Collections.Generic;

[ProtoContract]
public class ProtoBoostModifier {
    public const int BOOSTMOD_LT_BONUS_HERO_DROP = 777;
    public const int BOOSTMOD_LT_DROP_MULTIPLIER = 778;
    public const int BOOSTMOD_LT_ADD_RANDOM_DROP = 779;
    public const int BOOSTMOD_ORDERBOARD_OFFER_BONUS = 780;
    public const int BOOSTMOD_SOCIAL_SPINS_BONUS = 781;
    public const int BOOSTMOD_RUIN_WAIT_TIME = 782;
    public const int BOOSTMOD_LT_DROP_AMOUNT = 783;
    public const int BOOSTMOD_GROW_TIME = 784;
    public const int BOOSTMOD_SELL_ITEM_COIN_BONUS = 785;
    public const int BOOSTMOD_SPAWN_HERO = 786;
    public const int BOOSTMOD_HELPING_HAND_INTERVAL = 787;
    public const int BOOSTMOD_ASYM_PARTDROP = 788;
    public const int BOOSTMOD_INSTANT_FINISH = 789;
    public const int BOOSTMOD_CRAFTING_FRENZY = 790;
    public const int BOOSTMOD_DOOBERS = 791;

    /// <summary>Event point boosts, spelled as the event view models compare them with type.</summary>
    public static class Type { public const BoostModifierType Add = BoostModifierType.EventPoints, BUY = BoostModifierType.EventPoints; }
    /// <summary>
    /// Like Type, this maps its name onto EventPoints, so comparisons against PERCENTAGE, Add or
    /// BUY all test for the same enum member.
    /// </summary>
    public static class ModifierType { public const BoostModifierType PERCENTAGE = BoostModifierType.EventPoints; }

    /*
        Set of parameters per boost modifier for quick value modification based on boosts & special conditions
        Conditions are passed in through ApplyModifier function of the base boost, on each subclassed type
    */

    [ProtoMember(1, IsRequired = false)]
    public string id;

    /// <summary>
    /// The ProtoMember numbers are the wire tags, so renumbering one would make previously
    /// serialized modifiers be misread.
    /// </summary>
    [ProtoMember(2, IsRequired = false)]
    [ProtoIdReferenceValidator(typeof(ProtoBoost), true)]
    public string boostId;                                          // Reference to parent boost object

    /// <summary>
    /// This stays at zero unless the factory assigns it, because InitializeFromConfig never reads
    /// it from the config.
    /// </summary>
    [ProtoMember(3, IsRequired = false)]
    public BoostModifierType type = 0;                              // Type of boost that it has

    [ProtoMember(4, IsRequired = false)]
    public int amount = 0;                                          // Most arithmetic boosts have an amount that can be used to modify

    public ProtoBoostModifier() { }

    public virtual void AcquireModifier() { }                       // Response to modifier being added to a boost

    public virtual void ActivateModifier(Boost parentBoost = null) { }  // Response to parent boost being activated

    public virtual void DeactivateModifier(Boost parentBoost = null) { } // Response to parent boost being deactivated (upon expiry for instance)

    /// <summary>
    /// Callers passing an int, float or string bind to the typed overloads below at compile time,
    /// while any other value is boxed and lands here. A subclass must therefore override the
    /// overload that matches its callers' static type.
    /// </summary>
    public virtual object ApplyModifier(object valueToBoost, params object[] parameters) { return valueToBoost; }


    public virtual int ApplyModifier(int valueToBoost, params object[] parameters) { return valueToBoost; }

    public virtual float ApplyModifier(float valueToBoost, params object[] parameters) { return valueToBoost; }

    public virtual string ApplyModifier(string valueToBoost, params object[] parameters) { return valueToBoost; }


    /// <summary>
    /// Returning false makes a plain base modifier opt out of every value it is asked about.
    /// </summary>
    public virtual bool DoesApply(object valueToBoost, params object[] parameters) { return false; }

    /// <summary>
    /// Only id and amount are read, falling back to null and 0 when missing; boostId is left unset
    /// here.
    /// </summary>
    public virtual void InitializeFromConfig(Dictionary<string, object> config) {
        id = WellezoUtil.GetOrDefault(config, "id", null as string);

        amount = WellezoUtil.GetOrDefault(config, "amount", 0);
    }

    /// <summary>
    /// For example, BoostModifierType.GrowTime yields a BoostModGrowTime carrying that type and the
    /// config's id and amount. A type with no case, such as EventPoints, returns null and the
    /// config is ignored, so callers must null-check the result.
    /// </summary>
    public static ProtoBoostModifier CreateBoostModWithConfig(BoostModifierType type, Dictionary<string, object> config) {
        ProtoBoostModifier newModifier = null;

        switch (type) {
            case BoostModifierType.BonusSellCoins:
                newModifier = new BoostModSellItemCoinBonus();
                break;

            case BoostModifierType.InstantFinish:
                newModifier = new BoostModInstantFinish();
                break;

            case BoostModifierType.GrowTime:
                newModifier = new BoostModGrowTime();
                break;
            
            case BoostModifierType.LootTable_DropAmount:
                newModifier = new BoostModLTDropAmount();
                break;

            case BoostModifierType.LootTable_AddRandomDrop:
                newModifier = new BoostModLTAddRandomDrop();
                break;

            case BoostModifierType.LootTableGroup_DropMultiplier:
                newModifier = new BoostModLTDropMultiplier();
                break;

            case BoostModifierType.LootTable_BonusHeroDropRate:
                newModifier = new BoostModLTBonusHeroDropRate();
                break;

            case BoostModifierType.OrderboardOfferBonus:
                newModifier = new BoostModOrderboardOfferBonus();
                break;

            case BoostModifierType.Ruin_WaitTime:
                newModifier = new BoostModRuinWaitTime();
                break;

            case BoostModifierType.SocialDailySpinsBonus:
                newModifier = new BoostModSocialDailySpins();
                break;

            case BoostModifierType.CraftingFrenzy:
                newModifier = new BoostModCraftingFrenzy();
                break;

            case BoostModifierType.Doobers:
                newModifier = new BoostModDoobers();
                break;

        }

        // The type is assigned before InitializeFromConfig so that an overriding initializer
        // already sees which type it was built for.
        if (newModifier != null) {
            newModifier.type = type;
            newModifier.InitializeFromConfig(config);
        }

        return newModifier;
    }
}
