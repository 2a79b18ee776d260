// The engine's part of the start: what the game's two scenes hold. The engine would read them from
// the scene files; here each scene is a list of objects, each with its components (by class name)
// and the values the scene file gives their fields. Loading a scene creates its objects in order:
// an object is made inactive, gets its components and their field values, and is then activated,
// so its components wake (Awake, OnEnable) with their values set, as the engine does. As the
// engine's scene loading does, a serialized text, list or array field the scene gives no value is
// empty, not null.
//
// The host and the tests start the game the same way: GameScenes.Start() registers both scenes
// and loads the bootstrap scene; the frame loop (EngineLoop.Step) does the rest.
//
// Parts add their managers to Globals below. A class that is not in the build is skipped (and
// logged), so the list can name managers before they compile.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameScenes
{
	/// <summary>
	/// The first scene: one object with SVBootstrap, which loads Globals.
	/// </summary>
	public const string BootstrapScene = "Assets/Scenes/Bootstrap.unity";

	/// <summary>
	/// The scene holding every manager.
	/// </summary>
	public const string GlobalsScene = "Assets/Scenes/Globals.unity";

	/// <summary>
	/// The layer of the interface (its camera draws only this layer).
	/// </summary>
	public const int UILayer = 5;

	/// <summary>
	/// The prefab of the play HUD, under Resources.
	/// </summary>
	public const string PlayHudPrefab = "Prefabs/UI/HUD";

	/// <summary>
	/// The slides of the first-time intro, under Resources.
	/// </summary>
	public static readonly string[] FirstTimeIntroSlides = { "Prefabs/FTUE/FirstTimeIntro" };

	/// <summary>
	/// The bootstrap scene's objects.
	/// </summary>
	public static readonly List<SceneObject> Bootstrap = new List<SceneObject>
	{
		new SceneObject("Bootstrap").With("SVBootstrap"),
	};

	/// <summary>
	/// The Globals scene's objects, in the order they are created.
	/// </summary>
	public static readonly List<SceneObject> Globals = new List<SceneObject>
	{
		// The game data, first: most managers read it when they wake.
		new SceneObject("GameProtoDatabase").With("GameProtoDatabase"),
		// Loads and saves the player's game; managers register for it when they wake.
		new SceneObject("SVGameManager").With("SVGameManager"),
		new SceneObject("SVEntityChunkManager").With("SVEntityChunkManager"),
		new SceneObject("SchedulerManager").With("SchedulerManager"),
		new SceneObject("StatManager").With("StatManager"),
		// The interface: an NGUI root with its panel and the interface manager, and its camera.
		new SceneObject("UI Root (2D)", UILayer)
			.With("UIRoot")
			.With("UIPanel")
			.With("SVUIManager", "FirstTimeIntroPrefabPaths", FirstTimeIntroSlides, "_dooberPanel", new SceneRef("Doobers", "UIPanel"))
			// The panel the flying rewards (doobers) are drawn on.
			.Child(new SceneObject("Doobers", UILayer).With("UIPanel"))
			.Child(new SceneObject("UI Camera", UILayer)
				.With("Camera", "orthographic", true)
				.With("UICamera")),
		// The tween engine the interface's transitions run on.
		new SceneObject("ZTween").With("ZTween"),
		// The touch manager with the gesture recognizers and finger detectors it listens to.
		new SceneObject("SVTouchManager")
			.With("TapRecognizer").With("DragRecognizer").With("LongPressRecognizer").With("PinchRecognizer")
			.With("FingerDownDetector").With("FingerUpDetector").With("FingerHoverDetector")
			.With("SVTouchManager",
				"tapRecognizer", new SceneRef("SVTouchManager", "TapRecognizer"),
				"dragRecognizer", new SceneRef("SVTouchManager", "DragRecognizer"),
				"longPressRecognizer", new SceneRef("SVTouchManager", "LongPressRecognizer"),
				"pinchRecognizer", new SceneRef("SVTouchManager", "PinchRecognizer"),
				"fingerDownDetector", new SceneRef("SVTouchManager", "FingerDownDetector"),
				"fingerUpDetector", new SceneRef("SVTouchManager", "FingerUpDetector"),
				"fingerHoverDetector", new SceneRef("SVTouchManager", "FingerHoverDetector")),
		// The game states; play is the default state, with the play HUD (kept by the tutorial's forced flow).
		new SceneObject("GameStateManager")
			.With("SVGameStateManager", "defaultGameState", new SceneRef("GameStateManager", "PlayState"))
			.With("PlayState", "HudPrefab", new SceneAsset(PlayHudPrefab), "isPersistent", true)
			.With("MiniHudState", "HudPrefab", new SceneAsset("Prefabs/UI/MiniHUD"), "rightHudPrefab", new SceneAsset("Prefabs/UI/MiniHUD"), "isPersistent", true)
			.With("MarketState", "HudPrefab", new SceneAsset("Prefabs/UI/MarketHUD"), "isPersistent", true)
			.With("VisitState", "HudPrefab", new SceneAsset("Prefabs/UI/VisitHUD"), "isPersistent", true)
			.With("TreasureHuntingMode", "HudPrefab", new SceneAsset("Prefabs/UI/TreasureHuntingHUD"), "isPersistent", true)
			.With("ForcedQuestZaldeLin", "HudPrefab", new SceneAsset(PlayHudPrefab), "isPersistent", true),
		// The player and the inventories.
		new SceneObject("Player")
			.With("SVPlayer")
			.With("SVInventory", "_name", "currency")
			.With("SVInventory", "_name", "flags")
			.With("SVInventory", "_name", "items")
			.With("SVInventory", "_name", "doobers")
			.With("SVInventory", "_name", "eventPoints")
			.With("GrantedMarketItemInventory", "_name", "grantedItem"),
		new SceneObject("ZLocManager").With("ZLocManager"),
		new SceneObject("SVLevelManager").With("SVLevelManager"),
		new SceneObject("PlayerManager").With("PlayerManager"),
		new SceneObject("DialogManager").With("DialogManager"),
		new SceneObject("LootTableManager").With("LootTableManager"),
		// The player values the scene sets: the wholesaler's active and rest seconds.
		new SceneObject("TuningManager").With("TuningManager", "initialTuning", new List<TuningKeyValues>
		{
			new TuningKeyValues { key = "wholesaler_tuning_D", value = 3600f },
			new TuningKeyValues { key = "wholesaler_tuning_C", value = 600f },
		}),
		new SceneObject("ItemManager").With("ItemManager"),
		new SceneObject("SVQuestManager").With("SVQuestManager"),
		// The interface's helpers: view-model method cache, HUD tweens, alerts, fly-off texts,
		// sounds, settings and toasts.
		new SceneObject("ViewModelCacheManager").With("ViewModelCacheManager"),
		new SceneObject("HUDTweenManager").With("HUDTweenManager"),
		new SceneObject("SVAlertManager").With("SVAlertManager"),
		new SceneObject("SVFlyOffTextManager").With("SVFlyOffTextManager"),
		new SceneObject("SVSoundManager").With("SVSoundManager").With("GameSounds"),
		new SceneObject("SettingsManager").With("SettingsManager"),
		new SceneObject("ToasterHelper").With("ToasterHelper",
			"infoToasterPrefab", new SceneAsset("Prefabs/UI/InfoToaster"),
			"infoToasterWithBuyoutPrefab", new SceneAsset("Prefabs/UI/InfoToasterWithBuyout"),
			"genericActionToasterPrefab", new SceneAsset("Prefabs/UI/GenericActionToaster"),
			"buyoutToasterPrefab", new SceneAsset("Prefabs/UI/BuyoutToaster"),
			"buyoutToasterTopPrefab", new SceneAsset("Prefabs/UI/BuyoutToasterTop")),
		// The doobers' prefabs and the tap feedback's holder.
		new SceneObject("DooberHelper").With("DooberHelper"),
		// The world the entities live in, with the controller that hands taps to them (reached on it).
		new SceneObject("Entities").With("SVEntitiesManager")
			.With("EntityTouchController",
				"touchFeedback", new SceneRef("TouchFeedback", "TouchInteractionFeedback"),
				"hoverFeedback", new SceneRef("TouchFeedback", "HighlightOnHoverFeedback"))
			.Child(new SceneObject("TouchFeedback").With("Animation").With("TouchInteractionFeedback").With("HighlightOnHoverFeedback"))
			.Child(EntityPlacement()),
		// The gesture listeners of the play state, in its order; the farm camera is the main camera.
		new SceneObject("SVSpecialEventManager").With("SVSpecialEventManager"),
		new SceneObject("PickWindowManager").With("PickWindowManager"),
		new SceneObject("ToolInteractController").With("ToolInteractController", "ToolUIPrefab", new SceneAsset("Prefabs/UI/ToolInteractionWindow")),
		new SceneObject("HarvestDragController").With("HarvestDragController"),
		new SceneObject("SeedDragController").With("SeedDragController", "UIPrefab", new SceneAsset("Prefabs/UI/CropSeedWindow")),
		new SceneObject("MillRecipeDragController").With("MillRecipeDragController", "UIPrefab", new SceneAsset("Prefabs/UI/MillRecipeWindow")),
		new SceneObject("CritterHabitatDragController").With("CritterHabitatDragController", "UIPrefab", new SceneAsset("Prefabs/UI/CritterHabitatFeedWindow")),
		new SceneObject("ObstacleDragController").With("ObstacleDragController", "UIPrefab", new SceneAsset("Prefabs/UI/ObstacleClearWindow")),
		new SceneObject("GloomVacuumController").With("GloomVacuumController", "ToolUIPrefab", new SceneAsset("Prefabs/UI/ToolInteractionWindow")),
		new SceneObject("LandExpansionManager").With("LandExpansionManager", "ToasterPrefab", new SceneAsset("Prefabs/UI/LandExpansionToaster")),
		new SceneObject("TreasureHuntingManager").With("TreasureHuntingManager",
			"HighlighterPrefab", new SceneAsset("TreasureHunting/SeaSectorHighlighter"),
			"SearchPrefab", new SceneAsset("UI-Prefabs-F2M/TreasureHunting/TreasureHuntingSearch")),
		new SceneObject("GroundInteractionController").With("GroundInteractionController"),
		new SceneObject("Main Camera") { Tag = "MainCamera" }
			.With("Camera")
			.With("SVRtsCameraController"),
		// The SDK's packages (net, track, purchase), built before the initializers need them.
		new SceneObject("DRAVALINPackageManager").With("DRAVALINPackageManager"),
		// The start-up initializers (each registers with SVStartupManager when it wakes).
		new SceneObject("SVZDKInitializer").With("SVZDKInitializer"),
		new SceneObject("SVWellezoAuthInitializer").With("SVWellezoAuthInitializer"),
		new SceneObject("SVZRuntime").With("SVZRuntime"),
		new SceneObject("EosManager").With("EosManager"),
		new SceneObject("ExperimentManager").With("ExperimentManager"),
		// ---- SDK services and platform managers, after the experiments they read; and the
		// legacy SDK's player storage and messages.
		new SceneObject("DRAVALINConfigManager").With("DRAVALINConfigManager"),
		new SceneObject("LocalNotificationManager").With("LocalNotificationManager"),
		new SceneObject("PushNotificationManager").With("PushNotificationManager"),
		new SceneObject("SVBranchManager").With("SVBranchManager"),
		new SceneObject("SVInventoryTransactionLogger").With("SVInventoryTransactionLogger"),
		new SceneObject("MobileStorageManager").With("MobileStorageManager"),
		new SceneObject("SVZoomClient").With("SVZoomClient"),
		// ---- end of SDK services
		// ---- World and effects: the shared updater, the world's managers, the edit state.
		// The placement controller is a child of "Entities" (EntityPlacement below).
		new SceneObject("GameUpdateBehaviour").With("GameUpdateBehaviour"),
		new SceneObject("SVObstructionManager").With("SVObstructionManager"),
		new SceneObject("PollutableEntityManager").With("PollutableEntityManager"),
		new SceneObject("GroupRespawnerManager").With("GroupRespawnerManager"),
		new SceneObject("SVParticleEffectManager").With("SVParticleEffectManager"),
		new SceneObject("VertexAnimatorManager").With("VertexAnimatorManager"),
		new SceneObject("PeepManager").With("PeepManager"),
		new SceneObject("GameHardwareManager").With("GameHardwareManager"),
		new SceneObject("EditState").With("EditState", "HudPrefab", new SceneAsset("Prefabs/UI/EditHUD"), "isPersistent", true),
		// The pulsing overlay on the plot a tap points at; while it runs, land expansion takes taps.
		new SceneObject("LandExpansionHighlight")
			.With("MeshFilter")
			.With("MeshRenderer", "sharedMaterials", new[] { new Material(Shader.Find("Unlit/Transparent")) })
			.With("HighlightMeshController", "_meshRenderer", new SceneRef("LandExpansionHighlight", "MeshRenderer")),
		// ---- end of world and effects
		// Quests and progression: scripted actions, orderboards, quest hooks and rewards,
		// dynamic quests, achievements, mid-level rewards, returning users, welcome wagon, the
		// tutorial, messages of the day, guitar picks, cross-promo and news.
		new SceneObject("SVActionManager").With("SVActionManager"),
		new SceneObject("OrderboardManager").With("OrderboardManager"),
		new SceneObject("QuestHooks").With("QuestHooks").With("SVQuestHooks"),
		new SceneObject("QuestRewardManager").With("QuestRewardManager"),
		new SceneObject("DynamicQuestSeriesManager").With("DynamicQuestSeriesManager"),
		new SceneObject("SVAchievementManager").With("SVAchievementManager"),
		new SceneObject("MidLevelManager").With("MidLevelManager"),
		new SceneObject("RUXManager").With("RUXManager"),
		new SceneObject("WelcomeWagonManager").With("WelcomeWagonManager"),
		new SceneObject("FTUEManager").With("FTUEManager"),
		new SceneObject("MotdManager").With("MotdManager"),
		new SceneObject("SVGuitarPickManager").With("SVGuitarPickManager", "GuitarPickPrefab", new SceneAsset("Prefabs/UI/GuitarPick")),
		new SceneObject("XPromoHooks").With("XPromoHooks"),
		new SceneObject("GameNewsManager").With("GameNewsManager"),
		new SceneObject("TwiceIsNiceManager").With("TwiceIsNiceManager"),
		// ---- Market, purchases, boosts: the running boosts, watch-to-earn ads and its wheel,
		// the market's buy flow, real-money purchases, trading, storage and expiring items.
		new SceneObject("BoostManager").With("BoostManager"),
		new SceneObject("AdsPlatformManager").With("AdsPlatformManager"),
		new SceneObject("RewardWheelManager").With("RewardWheelManager"),
		new SceneObject("MarketController").With("MarketController"),
		new SceneObject("MarketPlacementState").With("MarketPlacementState",
			"HudPrefab", new SceneAsset("Prefabs/UI/MarketPlacementHUD"), "isPersistent", true),
		new SceneObject("MarketV2Manager").With("MarketV2Manager"),
		new SceneObject("IAPManager").With("IAPManager"),
		new SceneObject("InAppPurchaseInitializer").With("InAppPurchaseInitializer"),
		new SceneObject("IAPCurrencyAmountConversion").With("IAPCurrencyAmountConversion"),
		new SceneObject("TradingManager").With("TradingManager"),
		new SceneObject("SelfDestructingItems").With("SelfDestructingItems"),
		new SceneObject("SiloManager").With("SiloManager"),
		new SceneObject("VaultManager").With("VaultManager"),
		new SceneObject("BackPorchManager").With("BackPorchManager"),
		// ---- end of market, purchases, boosts
		// Social: friends, visits, gifts, alliances, boosts, invites, sharing.
		new SceneObject("SocialManager").With("SocialManager"),
		new SceneObject("GraphManager").With("GraphManager"),
		new SceneObject("NeighborVisitManager").With("NeighborVisitManager"),
		new SceneObject("SocialGiftManager").With("SocialGiftManager"),
		new SceneObject("FacebookGiftingManager").With("FacebookGiftingManager"),
		new SceneObject("SocialHelpManager").With("SocialHelpManager"),
		new SceneObject("AllianceManager").With("AllianceManager"),
		new SceneObject("AllianceMarketV2Manager").With("AllianceMarketV2Manager"),
		new SceneObject("DynamicBoostManager").With("DynamicBoostManager"),
		new SceneObject("SocialBoostManager").With("SocialBoostManager"),
		new SceneObject("SocialCenterCacheManager").With("SocialCenterCacheManager"),
		new SceneObject("SocialCenterNewsManager").With("SocialCenterNewsManager"),
		new SceneObject("Invitesv2Manager").With("Invitesv2Manager"),
		new SceneObject("PlayerPurchaseTracker").With("PlayerPurchaseTracker"),
		new SceneObject("AvatarManager").With("AvatarManager"),
		new SceneObject("EngagementTracker").With("EngagementTracker"),
		new SceneObject("VilleRewardManager").With("VilleRewardManager"),
		new SceneObject("TwitterManager").With("TwitterManager"),
		new SceneObject("FacebookStoryManager").With("FacebookStoryManager"),
		// A visit loads the neighbour's farm through the blob loader; visits open once the
		// friends' append log (likes, speed seeds) was first read.
		new SceneObject("SVBlobLoadingManager").With("SVBlobLoadingManager"),
		new SceneObject("FriendAppendBlobManager").With("FriendAppendBlobManager"),
		// The screenshot dialog's state: only the camera moves while the farm is framed, under an empty HUD.
		new SceneObject("ScreenshotState").With("ScreenshotState", "HudPrefab", new SceneAsset("Prefabs/UI/ScreenshotHUD"), "isPersistent", true),
		// The screenshot's capture for the share panel.
		new SceneObject("SharePanelScreenCapture").With("SharePanelScreenCapture"),
		// End of social.
		// ---- Farm production and creatures: storage, crafting and workshops, item mastery,
		// heroes and their adventures, the back forty truck.
		new SceneObject("FarmStorageManager").With("FarmStorageManager"),
		new SceneObject("CraftingManager").With("CraftingManager"),
		new SceneObject("WorkshopManager").With("WorkshopManager"),
		new SceneObject("MasteryManager").With("MasteryManager"),
		new SceneObject("HeroManager").With("HeroManager"),
		new SceneObject("BackFortyManager").With("BackFortyManager"),
		// The visit-shown data of the farm's buildings (the farmhands' house keeps its look there).
		new SceneObject("MiscVisitDataManager").With("MiscVisitDataManager"),
		// ---- end of farm production and creatures
		// ---- Events and leaderboards: the event V2 managers' holder, leaderboards and their
		// results, co-op challenges, decks of cards, themed content, the event board, art schedules.
		new SceneObject("EventV2Manager").With("EventV2Manager"),
		new SceneObject("LeaderboardManager").With("LeaderboardManager"),
		new SceneObject("LeaderboardResultManager").With("LeaderboardResultManager"),
		new SceneObject("CoopChallengeManager").With("CoopChallengeManager"),
		new SceneObject("DecksOfCardsManager").With("DecksOfCardsManager"),
		new SceneObject("ThemedContentManager").With("ThemedContentManager"),
		new SceneObject("EventBoardManager").With("EventBoardManager"),
		new SceneObject("ArtScheduleManager").With("ArtScheduleManager"),
		// ---- end of events and leaderboards
		// ---- Merchants, minigames, rewards: the merchants' offers, the seafarer, prize
		// boxes (both kinds) and the game of chance.
		new SceneObject("MerchantManager").With("MerchantManager"),
		new SceneObject("SeafarerManager").With("SeafarerManager"),
		new SceneObject("PrizeBoxManager").With("PrizeBoxManager"),
		new SceneObject("PrizeBoxV2Manager").With("PrizeBoxV2Manager"),
		new SceneObject("GameOfChanceManager").With("GameOfChanceManager"),
		// ---- end of merchants, minigames, rewards
	};

	/// <summary>
	/// World and effects: the controller that moves an entity in edit mode, reached as a
	/// child of the entities manager and by its name "EntityPlacement" (MarketController), with
	/// its slam object, footprint and placement HUDs.
	/// </summary>
	static SceneObject EntityPlacement()
	{
		return new SceneObject("EntityPlacement")
			.With("BoxCollider")
			.With("EntityPlacementController",
				"MoveSell_PlacementHUDPrefab", new SceneAsset("Prefabs/UI/PlacementHUD_MoveSell"),
				"MoveOnly_PlacementHUDPrefab", new SceneAsset("Prefabs/UI/PlacementHUD_MoveOnly"),
				"FootprintObject", new SceneRef("EntityFootprint", "EntityFootprint"),
				"SlamAnimationObject", new SceneRef("EntityPlacement", "SlamAnimation"))
			.With("SlamAnimation", "SlamObject", new SceneRef("SlamObject"))
			.Child(new SceneObject("SlamObject"))
			.Child(new SceneObject("EntityFootprint").With("EntityFootprint"));
	}

	/// <summary>
	/// Registers both scenes with the engine.
	/// </summary>
	public static void Register()
	{
		SceneManager.Register(BootstrapScene, () => Build(Bootstrap));
		SceneManager.Register(GlobalsScene, () => Build(Globals));
	}

	/// <summary>
	/// Starts the game as the engine does: the bootstrap scene loads (at the next frame).
	/// </summary>
	public static void Start()
	{
		Register();
		PointNetCheckAtServer();
		SceneManager.LoadScene(BootstrapScene);
	}

	/// <summary>
	/// The connectivity check of the net package connects to the game's server (the GAME_SERVER_URL
	/// setting) when one is set, as it is once the server stand-in runs.
	/// </summary>
	static void PointNetCheckAtServer()
	{
		string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(serverUrl))
		{
			return;
		}
		Uri server = new Uri(serverUrl);
		Wellezo.Core.Net.NetSettings settings = DRAVALINPackageManager.NetSettings;
		settings.ActiveCheckUrl = server.Host;
		settings.ActiveCheckPort = server.Port;
	}

	/// <summary>
	/// Creates the objects in order.
	/// </summary>
	public static void Build(IEnumerable<SceneObject> objects)
	{
		Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();
		foreach (SceneObject sceneObject in objects)
		{
			sceneObject.Create(null, built);
		}
	}
}

/// <summary>
/// One object of a scene: its name, layer and tag, its components with their field values, and
/// its children.
/// </summary>
public sealed class SceneObject
{
	const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public readonly string Name;
	public readonly int Layer;
	public string Tag;
	public readonly List<KeyValuePair<string, object[]>> Components = new List<KeyValuePair<string, object[]>>();
	public readonly List<SceneObject> Children = new List<SceneObject>();

	public SceneObject(string name, int layer = 0)
	{
		Name = name;
		Layer = layer;
	}

	/// <summary>
	/// Adds a component of the named class, with field names and values in pairs.
	/// </summary>
	public SceneObject With(string className, params object[] fieldsAndValues)
	{
		Components.Add(new KeyValuePair<string, object[]>(className, fieldsAndValues));
		return this;
	}

	public SceneObject Child(SceneObject child)
	{
		Children.Add(child);
		return this;
	}

	internal GameObject Create(Transform parent, Dictionary<string, GameObject> built)
	{
		GameObject go = new GameObject(Name);
		go.SetActive(false);
		go.layer = Layer;
		if (Tag != null)
		{
			go.tag = Tag;
		}
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		built[Name] = go;

		List<KeyValuePair<Component, object[]>> added = new List<KeyValuePair<Component, object[]>>();
		foreach (KeyValuePair<string, object[]> spec in Components)
		{
			Component component = go.AddComponent(spec.Key);
			if (component == null)
			{
				Debug.LogWarning("Scene object " + Name + ": no class " + spec.Key + " in the build; left out");
				continue;
			}
			added.Add(new KeyValuePair<Component, object[]>(component, spec.Value));
		}
		foreach (SceneObject child in Children)
		{
			child.Create(go.transform, built);
		}
		foreach (KeyValuePair<Component, object[]> pair in added)
		{
			EmptySerializedFields(pair.Key);
			SetFields(pair.Key, pair.Value, built);
		}
		// A child under a not yet active parent wakes when the parent is activated.
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Serialized fields (public, or marked SerializeField) of the game's classes that are texts,
	/// lists or arrays start empty instead of null.
	/// </summary>
	static void EmptySerializedFields(Component component)
	{
		for (Type t = component.GetType(); t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(kFields | BindingFlags.DeclaredOnly))
			{
				bool serialized = (field.IsPublic && !field.IsNotSerialized) || field.IsDefined(typeof(SerializeField), true);
				if (!serialized || field.IsInitOnly || field.GetValue(component) != null)
				{
					continue;
				}
				Type type = field.FieldType;
				if (type == typeof(string))
				{
					field.SetValue(component, string.Empty);
				}
				else if (type.IsArray && type.GetArrayRank() == 1)
				{
					field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					field.SetValue(component, Activator.CreateInstance(type));
				}
			}
		}
	}

	static void SetFields(Component component, object[] fieldsAndValues, Dictionary<string, GameObject> built)
	{
		for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2)
		{
			string name = (string)fieldsAndValues[i];
			object value = fieldsAndValues[i + 1];
			Type type = component.GetType();
			FieldInfo field = null;
			PropertyInfo property = null;
			for (Type t = type; t != null && field == null && property == null; t = t.BaseType)
			{
				field = t.GetField(name, kFields | BindingFlags.DeclaredOnly);
				if (field == null)
				{
					property = t.GetProperty(name, kFields | BindingFlags.DeclaredOnly);
				}
			}
			Type valueType = field != null ? field.FieldType : property != null ? property.PropertyType : null;
			if (valueType == null)
			{
				Debug.LogWarning("Scene object " + component.gameObject.name + ": " + type.Name + " has no field " + name);
				continue;
			}
			object resolved = Resolve(value, valueType, built);
			if (field != null)
			{
				field.SetValue(component, resolved);
			}
			else
			{
				property.SetValue(component, resolved);
			}
		}
	}

	static object Resolve(object value, Type type, Dictionary<string, GameObject> built)
	{
		SceneAsset asset = value as SceneAsset;
		if (asset != null)
		{
			return Resources.Load(asset.Path, type == typeof(object) ? typeof(UnityEngine.Object) : type);
		}
		SceneRef reference = value as SceneRef;
		if (reference != null)
		{
			GameObject target;
			if (!built.TryGetValue(reference.ObjectName, out target))
			{
				return null;
			}
			return reference.ComponentName == null ? (object)target : target.GetComponent(reference.ComponentName);
		}
		if (value != null && type.IsEnum && !(value.GetType().IsEnum))
		{
			return Enum.ToObject(type, value);
		}
		if (value is IConvertible && type.IsPrimitive && value.GetType() != type)
		{
			return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}
		return value;
	}
}

/// <summary>
/// A field value that is an asset loaded from Resources by path.
/// </summary>
public sealed class SceneAsset
{
	public readonly string Path;

	public SceneAsset(string path)
	{
		Path = path;
	}
}

/// <summary>
/// A field value that is an object of the scene made before (or its component of the named class).
/// </summary>
public sealed class SceneRef
{
	public readonly string ObjectName;
	public readonly string ComponentName;

	public SceneRef(string objectName, string componentName = null)
	{
		ObjectName = objectName;
		ComponentName = componentName;
	}
}
