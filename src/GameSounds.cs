/*
 * Turns game events into sound playback. AddGameSounds attaches a static handler to each of many
 * static events, and RemoveGameSounds detaches the same event and handler pairs, so the two lists
 * must stay in step. Most handlers pick a sound id, sometimes from the event's data or a looked-up
 * prototype, and raise it through TormeVexNotifications.RaiseSound; level-ups, adventures, chests
 * and new heroes instead play a stinger through SVSoundManager. The only mutable shared state is
 * the timestamp that throttles the goat-eating expansion sound. When the game is about to load,
 * saved mute preferences are pushed to the sound groups.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Only OnApplicationPause needs an instance of this component. The subscriptions are static, so
/// they stay attached whether or not an instance exists.
/// </summary>
public class GameSounds : MonoBehaviour
{
    // Ramp down time in seconds to use for stingers to mute normal music layers
    const float kStingerRampDownTime = 0.5f;

    // Ramp up time in seconds to use for stingers
    const float kStingerRampUpTime = 1.5f;

    /// <summary>
    /// Number of seconds added to the current Unix time to get the earliest moment the next
    /// sndExpansionGoatsEat may play (see HandleSVGameNotificationsLandExpansion).
    /// </summary>
    public const long SUPPRESS_AUDIO_DURATION_SEC = 5;
    /// <summary>
    /// PlayerPrefs key for the sound-effects mute flag, read on game load. A stored int of 1 mutes;
    /// a missing key reads as 0 and leaves effects audible.
    /// </summary>
    public const string kMuteSFX = "mutesfx";
    /// <summary>
    /// PlayerPrefs key for the music mute flag, read the same way as kMuteSFX.
    /// </summary>
    public const string kMuteMusic = "mutemusic";

    /// <summary>
    /// Call once before sounds are wanted. C# multicast delegates keep duplicates, so calling this
    /// twice without RemoveGameSounds makes every handler fire twice per event.
    /// </summary>
    public static void AddGameSounds()
    {
        TormeVexNotifications.GameWillLoad += HandleTormeVexNotificationsGameWillLoad;
        TormeVexNotifications.GameDidLoad += OnGameDidLoad;
        SVGameNotifications.MarketSell += MarketSellHandler;
        SVGameNotifications.MarketBuy += HandleSVGameNotificationsMarketBuy;
        SVGameNotifications.MarketBuyComplete += HandleSVGameNotificationsMarketBuyComplete;
        SVGameNotifications.LandExpansionHighlight += HandleSVGameNotificationsLandExpansionHighlight;
        SVGameNotifications.LandExpansionDegloom += HandleSVGameNotificationsLandExpansionDegloom;
        SVGameNotifications.LandExpansion += HandleSVGameNotificationsLandExpansion;
        LevelUpDialog.LevelUpDialogShown += HandleSVLevelManagerLevelUp;
        CraftingManager.CraftingJobCollected += HandleSVGameNotificationsCraftingJobDone;
        CraftingManager.CraftingJobReadyToCollect += HandleSVGameNotificationsCraftingJobReadyToCollect;
        CraftingManager.CraftingJobStarted += HandleSVGameNotificationsCraftingJobStarted;
        TormeVexNotifications.QuestEvent += HandleTormeVexNotificationsQuestEvent;
        TormeVexNotifications.QuestTaskCompleteEvent += QuestTaskCompleteHandler;
        // Treasure-chest drops and ordinary doober drops share one handler, which chooses the
        // chest sound when the resource type is "treasureChest".
        LootTableManager.TreasureChestDropped += HandleSVDooberDooberDropped;
        SVDoober.DooberDropped += HandleSVDooberDooberDropped;
        SVDoober.DooberCollected += HandleSVDooberDooberCollected;
        SVDoober.DooberTweenStarted += HandleSVDooberTweenStarted;
        SVDoober.DooberToHUDTweenComplete += HandleDooberToHUDTweenComplete;
        SVDoober.DooberToSiloTweenComplete += HandleDooberToSiloTweenComplete;
        FarmSceneCollectDialog.OnAdventureCollectOpen += HandleOnAdventureCollectOpen;
        TreasureChestController.OnRewardsApplied += HandleTreasureChestOpened;
        SVGameNotifications.ClearDebris += HandleSVGameNotificationsClearDebris;
        SVGameNotifications.StartClearDebris += HandleSVGameNotificationsStartClearDebris;
        SVDialog.DialogOpening += HandleSVDialogOpening;
        SVDialog.DialogClosing += HandleSVDialogClosing;
        EntityPlacementController.SlamAnimationStarted += HandleEntityPlacementControllerSlamAnimationStarted;
        SVGameNotifications.StorageUpgrade += HandleStorageUpgrade;
        SVGameNotifications.ItemAddedToStorage += ItemAddedToStorageHandler;
        MultiStageConstructionSite.ConstructionStageComplete += HandleMultiStageConstructionSiteConstructionStageComplete;
        ResourceCollect.ResourceCollectTap += ResourceCollectTappedHandler;
        // ObjectWaitStageCompleteHandler is attached to both MillStage and ObjectWaitStage, so
        // either kind of stage plays sndMillReady when its wait ends.
        MillStage.ObjectWaitComplete += ObjectWaitStageCompleteHandler;
        MillStage.ObjectWaitStarted += ObjectWaitStageStartedHandler;
        ObjectWaitStage.ObjectWaitComplete += ObjectWaitStageCompleteHandler;
        MillStage.Collect += ObjectTapStageCollectHandler;
        // Tool taps from MillStage and ObjectToolInteractStage reach the same two handlers, which
        // read the sound ids from the ProtoMill passed in.
        MillStage.ObjectToolTap += ObjectToolTappedHandler;
        MillStage.ObjectToolCompleteTap += ObjectToolCompleteTappedHandler;
        ObjectToolInteractStage.ObjectToolTap += ObjectToolTappedHandler;
        ObjectToolInteractStage.ObjectToolCompleteTap += ObjectToolCompleteTappedHandler;
        SVGameNotifications.OpenStorageUI += OpenStorageUIHandler;
        CastleKeepTap.OnCastleKeepTap += CastleKeepTapHandler;
        OpenAllianceDialogOnTap.OpenAllianceDialog += OpenAllianceDialogOnTapHandler;
        RuinBehavior.RuinBehaviorTap += RuinBehaviorTapHandler;
        TapOpenSeafarer.TapOpenSeafarerTap += TapOpenSeafarerHandler;
        SeafarerBoat.OnBoatAnim += SeafarerBoatAnimHandler;
        CraftingDialog.OnCraftingDialogResourceStartHold += CraftingDialogResourceStartHoldHandler;
        DragonMerchantDialog.OnDragonMerchantOrderComplete += DragonMerchantOrderCompleteHandler;
        DragonMerchantDialog.OnDragonMerchantAllOrdersComplete += DragonMerchantAllOrdersHandler;
        LighthouseMerchantDialog.OnLighthouseMerchantOrderComplete += LighthouseMerchantOrderCompleteHandler;
        LighthouseMerchantDialog.OnLighthouseMerchantAllOrdersComplete += LighthouseMerchantAllOrdersHandler;
        HoldToEdit.OnStartEdit += HoldToEditStartEditHandler;
        HoldToEdit.OnStartHold += HoldToEditStartHoldHandler;
        HoldToEdit.OnCancelHold += HoldToEditCancelHoldHandler;
        TormeVexNotifications.PlacementDone += PlacementDoneHandler;
        TormeVexNotifications.EntitySell += OnEntitySell;
        TormeVexNotifications.EntitySellPrompt += OnEntitySellPrompt;
        TormeVexNotifications.ResourceChanged += ResourceChangedHandler;
        FarmSceneProgressBar.FarmSceneReady += AdventureReadyHandler;
        SVGameNotifications.AdventureEvent += AdventureEventHandler;
        SVGameNotifications.HeroIntroShown += HeroIntroShownHandler;
        AbstractOrderboard.OrderSkipped += OrderSkippedHandler;
        TapReactionSound.OnPlaySound += HandleTapReactionSound;
        PlaySoundOnEvent.OnPlaySound += HandlePlaySoundOnEvent;
        TormeVexNotifications.OnTruckEvent += OnTruckEventHandler;
        SocialBoostManager.OnBoostSentToAlliance += SocialBoostActivatedHandler;
        SocialBoostsCollectViewModel.OnCollectScrollReward += CollectSocialScrollRewardHandler;
        SocialBoostsCollectViewModel.OnScrollReveal += SocialScrollRevealHandler;
        SocialBoostsCollectViewModel.OnScrollBottleShakeOpen += SocialScrollBottleShakeHandler;
        SocialBoostsCollectViewModel.OnScrollBottleAccordionOpen += SocialScrollBottleAccordionHandler;
    }

    /// <summary>
    /// Removing a handler that is not attached leaves the event unchanged. Every += in
    /// AddGameSounds needs a matching line here, or that handler keeps firing after teardown.
    /// </summary>
    public static void RemoveGameSounds()
    {
        TormeVexNotifications.GameWillLoad -= HandleTormeVexNotificationsGameWillLoad;
        TormeVexNotifications.GameDidLoad -= OnGameDidLoad;
        SVGameNotifications.MarketSell -= MarketSellHandler;
        SVGameNotifications.MarketBuy -= HandleSVGameNotificationsMarketBuy;
        SVGameNotifications.MarketBuyComplete -= HandleSVGameNotificationsMarketBuyComplete;
        SVGameNotifications.LandExpansionHighlight -= HandleSVGameNotificationsLandExpansionHighlight;
        SVGameNotifications.LandExpansionDegloom -= HandleSVGameNotificationsLandExpansionDegloom;
        SVGameNotifications.LandExpansion -= HandleSVGameNotificationsLandExpansion;
        LevelUpDialog.LevelUpDialogShown -= HandleSVLevelManagerLevelUp;
        CraftingManager.CraftingJobCollected -= HandleSVGameNotificationsCraftingJobDone;
        CraftingManager.CraftingJobReadyToCollect -= HandleSVGameNotificationsCraftingJobReadyToCollect;
        CraftingManager.CraftingJobStarted -= HandleSVGameNotificationsCraftingJobStarted;
        TormeVexNotifications.QuestEvent -= HandleTormeVexNotificationsQuestEvent;
        TormeVexNotifications.QuestTaskCompleteEvent -= QuestTaskCompleteHandler;
        LootTableManager.TreasureChestDropped -= HandleSVDooberDooberDropped;
        SVDoober.DooberDropped -= HandleSVDooberDooberDropped;
        SVDoober.DooberCollected -= HandleSVDooberDooberCollected;
        SVDoober.DooberTweenStarted -= HandleSVDooberTweenStarted;
        SVDoober.DooberToHUDTweenComplete -= HandleDooberToHUDTweenComplete;
        SVDoober.DooberToSiloTweenComplete -= HandleDooberToSiloTweenComplete;
        FarmSceneCollectDialog.OnAdventureCollectOpen -= HandleOnAdventureCollectOpen;
        TreasureChestController.OnRewardsApplied -= HandleTreasureChestOpened;
        SVGameNotifications.ClearDebris -= HandleSVGameNotificationsClearDebris;
        SVGameNotifications.StartClearDebris -= HandleSVGameNotificationsStartClearDebris;
        SVDialog.DialogOpening -= HandleSVDialogOpening;
        SVDialog.DialogClosing -= HandleSVDialogClosing;
        EntityPlacementController.SlamAnimationStarted -= HandleEntityPlacementControllerSlamAnimationStarted;
        SVGameNotifications.StorageUpgrade -= HandleStorageUpgrade;
        SVGameNotifications.ItemAddedToStorage -= ItemAddedToStorageHandler;
        MultiStageConstructionSite.ConstructionStageComplete -= HandleMultiStageConstructionSiteConstructionStageComplete;
        ResourceCollect.ResourceCollectTap -= ResourceCollectTappedHandler;
        MillStage.ObjectWaitComplete -= ObjectWaitStageCompleteHandler;
        MillStage.ObjectWaitStarted -= ObjectWaitStageStartedHandler;
        ObjectWaitStage.ObjectWaitComplete -= ObjectWaitStageCompleteHandler;
        MillStage.Collect -= ObjectTapStageCollectHandler;
        MillStage.ObjectToolTap -= ObjectToolTappedHandler;
        MillStage.ObjectToolCompleteTap -= ObjectToolCompleteTappedHandler;
        ObjectToolInteractStage.ObjectToolTap -= ObjectToolTappedHandler;
        ObjectToolInteractStage.ObjectToolCompleteTap -= ObjectToolCompleteTappedHandler;
        SVGameNotifications.OpenStorageUI -= OpenStorageUIHandler;
        CastleKeepTap.OnCastleKeepTap -= CastleKeepTapHandler;
        OpenAllianceDialogOnTap.OpenAllianceDialog -= OpenAllianceDialogOnTapHandler;
        RuinBehavior.RuinBehaviorTap -= RuinBehaviorTapHandler;
        TapOpenSeafarer.TapOpenSeafarerTap -= TapOpenSeafarerHandler;
        SeafarerBoat.OnBoatAnim -= SeafarerBoatAnimHandler;
        CraftingDialog.OnCraftingDialogResourceStartHold -= CraftingDialogResourceStartHoldHandler;
        DragonMerchantDialog.OnDragonMerchantOrderComplete -= DragonMerchantOrderCompleteHandler;
        DragonMerchantDialog.OnDragonMerchantAllOrdersComplete -= DragonMerchantAllOrdersHandler;
        LighthouseMerchantDialog.OnLighthouseMerchantOrderComplete -= LighthouseMerchantOrderCompleteHandler;
        LighthouseMerchantDialog.OnLighthouseMerchantAllOrdersComplete -= LighthouseMerchantAllOrdersHandler;
        HoldToEdit.OnStartEdit -= HoldToEditStartEditHandler;
        HoldToEdit.OnStartHold -= HoldToEditStartHoldHandler;
        HoldToEdit.OnCancelHold -= HoldToEditCancelHoldHandler;
        TormeVexNotifications.PlacementDone -= PlacementDoneHandler;
        TormeVexNotifications.EntitySell -= OnEntitySell;
        TormeVexNotifications.EntitySellPrompt -= OnEntitySellPrompt;
        TormeVexNotifications.ResourceChanged -= ResourceChangedHandler;
        FarmSceneProgressBar.FarmSceneReady -= AdventureReadyHandler;
        SVGameNotifications.AdventureEvent -= AdventureEventHandler;
        SVGameNotifications.HeroIntroShown -= HeroIntroShownHandler;
        AbstractOrderboard.OrderSkipped -= OrderSkippedHandler;
        TapReactionSound.OnPlaySound -= HandleTapReactionSound;
        PlaySoundOnEvent.OnPlaySound -= HandlePlaySoundOnEvent;
        TormeVexNotifications.OnTruckEvent -= OnTruckEventHandler;
        SocialBoostManager.OnBoostSentToAlliance -= SocialBoostActivatedHandler;
        SocialBoostsCollectViewModel.OnCollectScrollReward -= CollectSocialScrollRewardHandler;
        SocialBoostsCollectViewModel.OnScrollReveal -= SocialScrollRevealHandler;
        SocialBoostsCollectViewModel.OnScrollBottleShakeOpen -= SocialScrollBottleShakeHandler;
        SocialBoostsCollectViewModel.OnScrollBottleAccordionOpen -= SocialScrollBottleAccordionHandler;
    }

    /// <summary>
    /// Raises the sound only when the id is non-null and non-empty, so prototype fields left blank
    /// stay silent instead of being sent to RaiseSound.
    /// </summary>
    static void PlayIfSet(string soundId)
    {
        if (!string.IsNullOrEmpty(soundId))
        {
            TormeVexNotifications.RaiseSound(soundId);
        }
    }

    /// <summary>
    /// Does nothing when no SVSoundManager instance exists. Otherwise it plays the id as a stinger,
    /// passing the 0.5 second and 1.5 second ramp times defined above.
    /// </summary>
    public static void PlayStinger(string soundId)
    {
        if (SVSoundManager.Instance != null)
        {
            // The group array passed here is a new one-element ProtoSoundGroup array, so its
            // single entry holds the enum's default value.
            SVSoundManager.Instance.PlayStingerSoundEvent(soundId, new ProtoSoundGroup[1], kStingerRampDownTime, kStingerRampUpTime);
        }
    }
    /// <summary>
    /// Unix time before which sndExpansionGoatsEat is held back. It starts at 0 and is shared by
    /// every call of the expansion handler.
    /// </summary>
    private static long lastSndExpansionGoatsEat = 0;

    static void HandleStorageUpgrade(FarmStorageType type)
    {
        TormeVexNotifications.RaiseSound("sndCastleUpgrade");
    }

    static void ItemAddedToStorageHandler()
    {
    }

    /// <summary>
    /// Picks one sound id per construction stage. The defaults are empty for stage 0,
    /// sndConstruction for stage 1 and sndBuildingComplete for stage 2. Prized-animal ruins and the
    /// Vault and Keep prototypes override some of them.
    /// </summary>
    static void HandleMultiStageConstructionSiteConstructionStageComplete(SVDataScript protoData, int stageId, int numStages)
    {
        string firstStageSoundId = string.Empty;
        string secondStageSoundId = "sndConstruction";
        string finalStageSoundId = "sndBuildingComplete";

        // Customize sounds per building type
        if (protoData != null)
        {
            // The as-cast yields null for prototypes whose data is not a ProtoRuin, so buildings
            // of other types keep the default ids.
            var ruin = protoData.Data as ProtoRuin;

            if (ruin != null && ruin.ruinType == RuinType.PrizedAnimal)
            {
                firstStageSoundId = "sndPlacePrizedAnimal";
                secondStageSoundId = "sndPlacePrizedAnimal";
                finalStageSoundId = "sndPrizedAnimalFinish";
            }

            // The name check runs after the ruin check, so it wins for stage 1. For example, a
            // prized-animal ruin named "Keep" would play sndCastleUpgrade at stage 1, then
            // sndPrizedAnimalFinish at stage 2.
            switch (protoData.ProtoInstanceName)
            {
                case "Vault":
                case "Keep":
                    secondStageSoundId = "sndCastleUpgrade";
                    break;
            }
        }

        // Play sound for construction stage
        switch (stageId)
        {
            // Only stage ids 0, 1 and 2 have a case. For example, with numStages 4, stage 3
            // matches nothing and plays no sound.
            case 0:
                TormeVexNotifications.RaiseSound(firstStageSoundId);
                break;

            case 1:
                TormeVexNotifications.RaiseSound(secondStageSoundId);
                break;

            case 2:
                TormeVexNotifications.RaiseSound(finalStageSoundId);
                break;
        }
    }

    static void HandleEntityPlacementControllerSlamAnimationStarted()
    {
        TormeVexNotifications.RaiseSound("sndPlaceBuilding");
    }

    /// <summary>
    /// Ignores targets without an SVDialog component. For dialogs, only a sliding close plays a
    /// sound; a non-sliding close is silent.
    /// </summary>
    static void HandleSVDialogClosing(GameObject target, bool slide)
    {
        if (null == target.GetComponent<SVDialog>())
        {
            return;
        }

        if (slide)
        {
            TormeVexNotifications.RaiseSound("sndUISidebarOut");
        }
    }

    /// <summary>
    /// Same SVDialog filter as closing. A sliding dialog plays the sidebar-in sound, and any other
    /// dialog plays the alert sound.
    /// </summary>
    static void HandleSVDialogOpening(GameObject target, bool slide)
    {
        if (null == target.GetComponent<SVDialog>())
        {
            return;
        }

        if (slide)
        {
            TormeVexNotifications.RaiseSound("sndUISidebarIn");
        }
        else
        {
            TormeVexNotifications.RaiseSound("sndUIAlert");
        }
    }

    /// <summary>
    /// Picks one of four chop sounds at random for each start of debris clearing. The itemId is not
    /// consulted.
    /// </summary>
    static void HandleSVGameNotificationsStartClearDebris(string itemId)
    {
        // The int overload of Random.Range excludes its upper bound, so values are 0 to 3. Value 3
        // falls to the default case, giving sndTreeChopFinal a one-in-four chance like each of the
        // other three.
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0:
                TormeVexNotifications.RaiseSound("sndTreeChop1");
                break;

            case 1:
                TormeVexNotifications.RaiseSound("sndTreeChop2");
                break;

            case 2:
                TormeVexNotifications.RaiseSound("sndTreeChop3");
                break;

            default:
                TormeVexNotifications.RaiseSound("sndTreeChopFinal");
                break;
        }
    }

    static void HandleSVGameNotificationsClearDebris(string which, string toolId)
    {
        TormeVexNotifications.RaiseSound("sndTreeFalling");
    }

    static void HandleTreasureChestOpened(Dictionary<string, int> rewardMap, string mapChunkName)
    {
        PlayStinger("sndOpenTreasure");
    }

    static void HandleOnAdventureCollectOpen()
    {
        PlayStinger("sndPOIfinish");
    }

    /// <summary>
    /// Looks up the collected resource's item prototype. It plays the item's own dooberCollectSound
    /// when set, otherwise the generic collect sound. An id that ItemManager cannot resolve plays
    /// nothing.
    /// </summary>
    static void HandleSVDooberDooberCollected(string resourceType)
    {
        ProtoInventoryItem itemData = ItemManager.Instance.GetItem(resourceType);

        if (itemData != null)
        {
            TormeVexNotifications.RaiseSound(string.IsNullOrEmpty(itemData.dooberCollectSound) ? "sndUIDooberCollect" : itemData.dooberCollectSound);
        }
    }

    static void HandleSVDooberTweenStarted(float delayTime)
    {
        // Starts the flight sound as a looping, delayed sound. It waits delayTime before starting
        // and stops when the tween completes, with pitch randomized between the 1 and 2 percent
        // bounds passed by name.
        TormeVexNotifications.RaiseLoopDelaySound(new string[] { "sndDooberFly" }, stopWhenComplete: true, delay:delayTime, pitchRandomizationMinPercent: 1f, pitchRandomizationMaxPercent: 2f);
    }

    /// <summary>
    /// Chest drops get the treasure sound. Every other resource type, whatever its id, gets the
    /// crop-harvest sound.
    /// </summary>
    static void HandleSVDooberDooberDropped(string resourceType)
    {
        switch (resourceType)
        {
            case "treasureChest":
                TormeVexNotifications.RaiseSound("sndCollectTreasure");
                break;
            default:
                TormeVexNotifications.RaiseSound("sndHarvestCrop");
                break;
        }
    }

    /// <summary>
    /// Sound played when a doober lands on the HUD, chosen by exact, case-sensitive resource id.
    /// For example, "key" plays sndGemReceive, while "Coin" with a capital letter falls to
    /// sndDooberGeneric.
    /// </summary>
    static void HandleDooberToHUDTweenComplete(string resourceType)
    {
        switch (resourceType)
        {
            case "Water_01":
                TormeVexNotifications.RaiseSound("sndDooberWater");
                break;
            case "coin":
                TormeVexNotifications.RaiseSound("sndDooberCoin");
                break;
            case "key":
                TormeVexNotifications.RaiseSound("sndGemReceive");
                break;
            case "xp":
                TormeVexNotifications.RaiseSound("sndDooberXP");
                break;
            default:
                TormeVexNotifications.RaiseSound("sndDooberGeneric");
                break;
        }
    }

    /// <summary>
    /// Silo arrivals use the generic doober sound for every resource type.
    /// </summary>
    static void HandleDooberToSiloTweenComplete(string resourceType)
    {
        TormeVexNotifications.RaiseSound("sndDooberGeneric");
    }

    /// <summary>
    /// A COMPLETE quest plays the quest prototype's own completeSoundId, and stays silent if the
    /// quest is unknown or the id is blank. An ACTIVE quest plays the fixed initiation sound. Other
    /// event types play nothing.
    /// </summary>
    static void HandleTormeVexNotificationsQuestEvent(string questId, SVQuestEventType eventType)
    {
        if (eventType == SVQuestEventType.COMPLETE)
        {
            ProtoQuest quest = PelneVexDatabase.GetDataByTypeAndId<ProtoQuest>(questId);
            if (quest != null && !string.IsNullOrEmpty(quest.completeSoundId))
            {
                TormeVexNotifications.RaiseSound(quest.completeSoundId);
            }
        }
        else if (eventType == SVQuestEventType.ACTIVE)
        {
            TormeVexNotifications.RaiseSound("sndQuestInitiated");
        }
    }

    public static void HandleGamePause(bool pause)
    {
    }

    /// <summary>
    /// Unity calls this on the component when the application is paused or resumed. The flag is
    /// passed straight on to HandleGamePause.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        HandleGamePause(pause);
    }

    /// <summary>
    /// Once loading finishes, the game is treated as unpaused by calling HandleGamePause with
    /// false.
    /// </summary>
    static void OnGameDidLoad()
    {
        HandleGamePause(false);
    }

    /// <summary>
    /// Applies the saved mute choices before the game loads. Music follows its own flag, while the
    /// effects, doober and 3D sounds all follow the single SFX flag.
    /// </summary>
    static void HandleTormeVexNotificationsGameWillLoad()
    {
        SVSoundManager soundManager = SVSoundManager.Instance;
        // Only a stored value of exactly 1 mutes. A value of 0, a missing key or any other number
        // leaves the group audible.
        bool muteMusic = PlayerPrefs.GetInt(kMuteMusic, 0) == 1;
        bool muteSfx = PlayerPrefs.GetInt(kMuteSFX, 0) == 1;

        soundManager.SetGroupMute(ProtoSoundGroup.music, muteMusic);
        soundManager.SetGroupMute(ProtoSoundGroup.fx, muteSfx);
        // Doober sounds sit in their own group but are muted together with effects, so this line
        // must stay paired with the fx line above.
        soundManager.SetGroupMute(ProtoSoundGroup.doober, muteSfx);

        // Propagate to 3D sounds too
        soundManager.Mute3DSounds = muteSfx;
    }

    static void HandleSVGameNotificationsCraftingJobStarted(CraftingJob job)
    {
        TormeVexNotifications.RaiseSound("");
    }

    static void HandleSVGameNotificationsCraftingJobReadyToCollect(CraftingJob job)
    {
        TormeVexNotifications.RaiseSound("sndCraftReadyToCollect");
    }

    static void HandleSVGameNotificationsCraftingJobDone(CraftingJob job)
    {
        TormeVexNotifications.RaiseSound("sndCraftFinish");
    }

    static void HandleSVLevelManagerLevelUp()
    {
        PlayStinger("sndLevelUp");
    }

    /// <summary>
    /// Handles three lifecycle ids: "started", "completed" and "uncovered". Other event ids play
    /// nothing.
    /// </summary>
    static void HandleSVGameNotificationsLandExpansion(string id, string eventId)
    {
        if (eventId == "started")
        {
            TormeVexNotifications.RaiseSound("sndExpansionSelect");
        }
        else if (eventId == "completed")
        {
            TormeVexNotifications.RaiseSound("sndExpansionGoatsAppear");
        }
        else if (eventId == "uncovered")
        {
            // Throttles the goat-eating sound when many tiles are uncovered in quick succession.
            // It plays only when SVTime.beyondTimestamp accepts the stored time.
            if(SVTime.beyondTimestamp(lastSndExpansionGoatsEat))
            {
                // The stored time is moved ahead before playing. For example, a play at Unix time
                // 1000 stores 1005, which is then tested by every later "uncovered" event.
                lastSndExpansionGoatsEat = SVTime.CurrentUnix() + SUPPRESS_AUDIO_DURATION_SEC;
                TormeVexNotifications.RaiseSound("sndExpansionGoatsEat");
            }
        }
    }
    
    /// <summary>
    /// A null set returns without sound. An empty but non-null set still plays sndWorldExpand,
    /// because the contents are not inspected.
    /// </summary>
    static void HandleSVGameNotificationsLandExpansionDegloom(HashSet<string> itemIds)
    {
        if (itemIds == null)
        {
            return;
        }

        TormeVexNotifications.RaiseSound("sndWorldExpand");

    }

    /// <summary>
    /// Same null rule as the degloom handler. Any non-null set, even an empty one, plays
    /// sndSelectGloom.
    /// </summary>
    static void HandleSVGameNotificationsLandExpansionHighlight(HashSet<string> itemIds)
    {
        if (itemIds == null)
        {
            return;
        }

        TormeVexNotifications.RaiseSound("sndSelectGloom");
    }

    static void HandleSVGameNotificationsMarketBuy(string itemId, IProtoMarketItem buyableItem, string category)
    {
    }

    /// <summary>
    /// Plays the purchase sound on every completed buy, whatever the values of isGranted and
    /// wasStored.
    /// </summary>
    static void HandleSVGameNotificationsMarketBuyComplete(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
    {
        TormeVexNotifications.RaiseSound("sndMarketBuy");
    }

    /// <summary>
    /// Resolves the mill prototype by id and plays its collectSound if one is set. An unknown id or
    /// a blank sound plays nothing, and the loot contents are ignored.
    /// </summary>
    static void ObjectTapStageCollectHandler(string id, Dictionary<string, int> lootItems)
    {
        ProtoMill millProtoData = PelneVexDatabase.GetDataByTypeAndId<ProtoMill>(id);
        if (millProtoData != null)
        {
            PlayIfSet(millProtoData.collectSound);
        }
    }

    static void ObjectWaitStageStartedHandler(MillStage stage, string itemId)
    {
        TormeVexNotifications.RaiseSound("");
    }

    static void ObjectWaitStageCompleteHandler(ProtoMill harvestableComponent)
    {
        TormeVexNotifications.RaiseSound("sndMillReady");
    }

    /// <summary>
    /// The sound id comes from the tapped component itself, so each placed object can set its own
    /// tap sound. A blank id is skipped by PlayIfSet.
    /// </summary>
    static void ResourceCollectTappedHandler(ResourceCollect resourceCollectComponent)
    {
        PlayIfSet(resourceCollectComponent.onTapSoundId);
    }

    static void ObjectToolTappedHandler(ProtoMill interactData)
    {
        PlayIfSet(interactData.onTapToolInteractSound);
    }

    static void ObjectToolCompleteTappedHandler(ProtoMill interactData, int recipeIndex)
    {
        PlayIfSet(interactData.onTapToolCompleteSound);
    }

    static void OpenStorageUIHandler(FarmStorageType type)
    {
        PlayIfSet(string.Empty);
    }

    static void CastleKeepTapHandler(CastleKeepTap castleKeepTapComponent)
    {
        PlayIfSet(castleKeepTapComponent.onTapSoundId);
    }

    static void OpenAllianceDialogOnTapHandler(OpenAllianceDialogOnTap openAllianceDialogOnTapComponent)
    {
        PlayIfSet(openAllianceDialogOnTapComponent.onTapSoundId);
    }

    static void RuinBehaviorTapHandler(RuinBehavior ruinBehaviorComponent)
    {
        TormeVexNotifications.RaiseSound("sndSelectPOI");
    }

    static void MarketSellHandler (string itemId, int amount, string merchantId)
    {
        TormeVexNotifications.RaiseSound("sndItemSell");
    }

    static void TapOpenSeafarerHandler(TapOpenSeafarer tapOpenSeafarerComponent)
    {
    }

    /// <summary>
    /// A true flag means the boat is leaving and plays the departure sound; false plays the arrival
    /// sound.
    /// </summary>
    static void SeafarerBoatAnimHandler(bool boatLeaving)
    {
        TormeVexNotifications.RaiseSound(boatLeaving ? "sndShipDepart" : "sndShipArrive");
    }

    static void QuestTaskCompleteHandler(ProtoQuest quest, ProtoQuestTask task)
    {
    }

    static void CraftingDialogResourceStartHoldHandler(CraftingDialog castleKeepTapComponent)
    {
        TormeVexNotifications.RaiseSound("sndCraftResources");
    }

    static void DragonMerchantOrderCompleteHandler(DragonMerchantDialog dragonMerchantDialog)
    {
        TormeVexNotifications.RaiseSound("sndWitchSellItem");
    }

    static void DragonMerchantAllOrdersHandler(DragonMerchantDialog dragonMerchantDialog)
    {
        TormeVexNotifications.RaiseSound("sndWitchOrdersComplete");
    }

    static void LighthouseMerchantOrderCompleteHandler(LighthouseMerchantDialog merchantDialog)
    {
        TormeVexNotifications.RaiseSound("sndWitchSellItem");
    }

    static void LighthouseMerchantAllOrdersHandler(LighthouseMerchantDialog merchantDialog)
    {
        TormeVexNotifications.RaiseSound("sndWitchOrdersComplete");
    }

    static void HoldToEditStartEditHandler(HoldToEdit holdToEditComponent)
    {
        TormeVexNotifications.RaiseSound("sndSelectComplete");
    }

    static void HoldToEditStartHoldHandler(HoldToEdit holdToEditComponent)
    {
        TormeVexNotifications.RaiseSound("sndSelectToMove");
    }

    static void HoldToEditCancelHoldHandler(HoldToEdit holdToEditComponent)
    {
        TormeVexNotifications.RaiseSound("sndSelectIncomplete");
    }

    /// <summary>
    /// Only a successful placement plays the building sound. A failed one is silent.
    /// </summary>
    static void PlacementDoneHandler(GameObject item, bool result)
    {
        if (result)
        {
            TormeVexNotifications.RaiseSound("sndPlaceBuilding");
        }
    }

    static void OnEntitySell(string itemId)
    {
        TormeVexNotifications.RaiseSound("sndAlertDelete");
    }

    static void OnEntitySellPrompt(string itemId)
    {
        TormeVexNotifications.RaiseSound("sndUIBuildingDelete");
    }

    /// <summary>
    /// Plays the gem-spend sound only when the "currency" inventory loses some of the item named by
    /// the HardCostCurrency setting.
    /// </summary>
    static void ResourceChangedHandler(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        // The && chain short-circuits, so the setting is only fetched for the "currency"
        // inventory. For example, delta -5 plays the sound, while delta +5 or delta 0 does not.
        if (inventoryName == "currency" && itemName == (string)PelneVexDatabase.GetSetting("HardCostCurrency") && delta < 0)
        {
            TormeVexNotifications.RaiseSound("sndGemSpend");
        }
    }

    static void AdventureReadyHandler(string ruinId)
    {
        TormeVexNotifications.RaiseSound("sndPOIReady");
    }

    /// <summary>
    /// Of the adventure events, only "started" plays a stinger here. Every other event id plays
    /// nothing.
    /// </summary>
    static void AdventureEventHandler(string id, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID)
    {
        switch (eventId)
        {
            case "started":
                PlayStinger("sndPOIstart");
                break;
        }
    }

    static void HeroIntroShownHandler()
    {
        PlayStinger("sndNewHero");
    }

    static void OrderSkippedHandler(string orderboardId, Order order, int index)
    {
        TormeVexNotifications.RaiseSound("sndSelectInvalid");
    }

    static void CrystalTapHandler(int tapCount)
    {
        TormeVexNotifications.RaiseSound("sndCrystalBreak");
    }

    static void HandleTapReactionSound(string soundId)
    {
        TormeVexNotifications.RaiseSound(soundId);
    }

    static void HandlePlaySoundOnEvent(string soundId)
    {
        TormeVexNotifications.RaiseSound(soundId);
    }

    /// <summary>
    /// Builds the sound id by prefixing "snd" to the state name. For example, "TruckStop" plays
    /// sndTruckStop and then also stops the idle loop.
    /// </summary>
    static void OnTruckEventHandler(string truckState)
    {
        TormeVexNotifications.RaiseSound("snd" + truckState);

        switch (truckState)
        {
            case "TruckStop":
            case "truckDestroyed":
                // Both listed states, with their exact casing, end the looping idle sound in the
                // fx group. Other states leave it running.
                SVSoundManager.Instance.StopLoopingSound(ProtoSoundGroup.fx, "sndTruckIdleLoop");
                break;
        }
    }

    /// <summary>
    /// Maps the boost's rarity to a sound tier: RARE gives the rare sound and ULTRA_RARE the epic
    /// one. Every other rarity falls to the common sound. The rarity is read through config.Data.
    /// </summary>
    static void SocialBoostActivatedHandler(BoostConfig config)
    {
        switch (config.Data.rarity)
        {
            case ProtoBoostConfig.Rarity.RARE:
                TormeVexNotifications.RaiseSound("sndActivateScrollRare");
                break;
            
            case ProtoBoostConfig.Rarity.ULTRA_RARE:
                TormeVexNotifications.RaiseSound("sndActivateScrollEpic");
                break;

            default:
                TormeVexNotifications.RaiseSound("sndActivateScrollCommon");
                break;
        }
    }

    /// <summary>
    /// Uses the same rarity-to-tier mapping as activation, but reads rarity directly from the
    /// ProtoBoostConfig and plays the collect variants.
    /// </summary>
    static void CollectSocialScrollRewardHandler(ProtoBoostConfig config)
    {
        switch (config.rarity)
        {
            case ProtoBoostConfig.Rarity.RARE:
                TormeVexNotifications.RaiseSound("sndCollectScrollRare");
                break;

            case ProtoBoostConfig.Rarity.ULTRA_RARE:
                TormeVexNotifications.RaiseSound("sndCollectScrollEpic");
                break;

            default:
                TormeVexNotifications.RaiseSound("sndCollectScrollCommon");
                break;
        }
    }

    /// <summary>
    /// Uses the same rarity mapping again for the reveal variants. Any rarity other than RARE or
    /// ULTRA_RARE plays sndRevealScrollCommon.
    /// </summary>
    static void SocialScrollRevealHandler(ProtoBoostConfig config)
    {
        switch (config.rarity)
        {
            case ProtoBoostConfig.Rarity.RARE:
                TormeVexNotifications.RaiseSound("sndRevealScrollRare");
                break;

            case ProtoBoostConfig.Rarity.ULTRA_RARE:
                TormeVexNotifications.RaiseSound("sndRevealScrollEpic");
                break;

            default:
                TormeVexNotifications.RaiseSound("sndRevealScrollCommon");
                break;
        }
    }

    static void SocialScrollBottleShakeHandler()
    {
        TormeVexNotifications.RaiseSound("sndScrollBottleShake");
    }

    static void SocialScrollBottleAccordionHandler()
    {
        TormeVexNotifications.RaiseSound("sndScrollBottlePop");
    }
}
