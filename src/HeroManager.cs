/*
 * Keeps the scene's hero roster keyed by unique id, along with registered houses, registered ruins
 * and per-ruin mastery records, and decides where each hero stands and which heroes render. Heroes
 * enter the roster three ways: local player heroes spawned by proto id, visiting heroes whose id
 * joins proto id, owner id and a random suffix, and heroes rebuilt from saved blob data. All three
 * paths create the entity through SpawnAndRegisterHero. When added entities finish loading,
 * expired heroes are destroyed, locations are refreshed, heroes owed by finished or purchased FTUE
 * quests are respawned, and a coroutine starts re-sorting render flags on a fixed interval. Roster
 * and mastery are written to and read from the user blob, and three lookup functions are
 * registered for proto expressions.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Wellezo.Core;
using Wellezo.Core.Platform;
using Wellezo.Core.Util;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

/// <summary>
/// Registered with the game manager in Awake so that GetBlobDataToSave and RestoreFromBlobData take
/// part in user blob saving and loading.
/// </summary>
public sealed class HeroManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Set by the constructor only for an exact HeroManager instance and cleared in OnDestroy; the
	/// static expression functions read it.
	/// </summary>
	public static HeroManager Instance;
	/// <summary>
	/// Local player heroes are stored under their proto id, and visiting heroes under
	/// "protoId_playerId_random".
	/// </summary>
	private Dictionary<string, HeroBehavior> _heroes = new Dictionary<string, HeroBehavior>();
	private Dictionary<string, HeroHouse> _houses = new Dictionary<string, HeroHouse>();
	private Dictionary<string, RuinBehavior> _ruins = new Dictionary<string, RuinBehavior>();
	/// <summary>
	/// Entries are created lazily by GetRuinMastery, and only for PrizedAnimal ruins; the whole map
	/// is saved under "mastery".
	/// </summary>
	private Dictionary<string, RuinMastery> _ruinMastery = new Dictionary<string, RuinMastery>();
	/// <summary>
	/// Overwritten from the "MaxHeroesToRender" setting on every RenderSorting pass, so this
	/// initial value holds only until the first pass.
	/// </summary>
	public int MaxHeroesToRender = 12;
	public const float RenderTransitionTime = 0.3f;
	public const float RenderSortingTime = 0.3f;
	/// <summary>
	/// While true, RenderSorting turns rendering on for every hero regardless of the limit; it is
	/// cleared at the end of the first pass.
	/// </summary>
	private bool _firstRenderSort = true;
	/// <summary>
	/// Filled in Start. GetProtoHero, GetCollectibleHeroesForPOI and the spawn paths read it, so
	/// they rely on Start having run.
	/// </summary>
	private Dictionary<string, ProtoHero> _protoHeroes;
	/// <summary>
	/// True only when the setting exists and casts to 1; a missing setting counts as false.
	/// </summary>
	public static bool ShouldAllowShortenedInProgressRentals {
		get {
			ProtoSetting setting = PelneVexDatabase.GetSetting("AllowShortenedInProgressRentals");
			
			if(setting != null)
			{
				return((int)setting == 1);
			}
			return(false);
		}
	}
	/// <summary>
	/// Builds a new list on every call holding all non-player heroes, expired ones included.
	/// </summary>
	public List<HeroBehavior> VisitingHeroes {
		get {
			List<HeroBehavior> ret = new List<HeroBehavior>(0);
			foreach (HeroBehavior hero in _heroes.Values) {
				if (!hero.IsPlayers) {
					ret.Add(hero);
				}
			}
			return(ret);
		}
	}
	
	/// <summary>
	/// Unlike VisitingHeroes.Count, this leaves out visiting heroes that are EXPIRED but not yet
	/// destroyed.
	/// </summary>
	public int VisitingHeroesNotExpired
	{
		get {
			int ret = (0);
			foreach (HeroBehavior hero in _heroes.Values)
			{
				if (!hero.IsPlayers && hero.CurrentState != HeroState.EXPIRED)
				{
					ret++;
				}
			}
			return(ret);
		}
	}
	
	/// <summary>
	/// Unions three sources into one set, so an id found by more than one source appears once.
	/// </summary>
	public HashSet<string> ExploreHeroes {
		get {
			HashSet<string> ret = new HashSet<string>();
			
			// first grab the limited time heroes
			foreach (var kvp in PelneVexDatabase.GetDataByType<ProtoHero>()) {
				ProtoHero proto = kvp.Value;
				// A missing duration evaluates to -1, which the "> 0" check below then rejects.
				long durationForHero = proto.limitedTimeDuration.EvaluateOrDefault(-1);
				
				// A temp proto with no spawned hero is dropped when it is not buyable or not
				// visible; a temp hero that is already spawned continues to the checks below.
				if (proto.isTemp)
				{
					HeroBehavior hero = GetHero(kvp.Key);
					if (hero == null && !proto.buyableExpression.EvaluateOrDefault(true))
					{
						continue;
					}
					
					if (hero == null && !proto.visibleExpression.EvaluateOrDefault(true))
					{
						continue;
					}
				}
				
				// filter out heroes that are not viable for exploring. this avoids us having to create
				// the hero objects for proto heroes that don't yet exist
				if ((proto.heroType == HeroType.Knight || proto.isTemp) && durationForHero > 0)
				{
					// Protos hidden from the market pass regardless of level. Market protos must
					// be visible and unlocked, e.g. levelUnlock 10 at player level 8 is rejected
					// here, though a hero already spawned is still added by the next loop.
					if (!proto.showInMarket || (proto.visibleExpression.EvaluateOrDefault(true) && proto.levelUnlock <= SVLevelManager.Instance.Level))
					{
						ret.Add(kvp.Key);
					}
				}
			}

			// catch any situations where the level for an unlock hero went down,
			// we must include all existing knights that have been recruited
			foreach (var kvp in _heroes)
			{
				// skip collectible heroes they are unique and must be accounted for separately
				if (kvp.Value.ProtoData.heroType != HeroType.Collectible)
				{
					// This loop covers every spawned non-collectible hero, visiting ones included,
					// whatever its current unlock level.
					ret.Add(kvp.Key);
				}
			}

			// add all visiting heroes as somewhat of a catch all to handle both cases
			var visitingHeroes = VisitingHeroes;
			foreach (var visitingHero in visitingHeroes)
			{
				if (visitingHero.IsAvailable)
				{
					ret.Add(visitingHero.UniqueId);
				}
			}
			
			return(ret);
		}
	}

	/// <summary>
	/// Reads protos, so it lists collectible ids for the POI whether or not they have been spawned;
	/// GetCollectedHeroesForPOI below lists only spawned ones.
	/// </summary>
	public List<string> GetCollectibleHeroesForPOI(string poi) {
		List<string> ret = new List<string>(0);
		foreach (var kvp in _protoHeroes) {
			if (kvp.Value.heroType == HeroType.Collectible && kvp.Value.heroHouse == poi) {
				ret.Add(kvp.Key);
			}
		}
		return ret;
	}

	public List<string> GetCollectedHeroesForPOI(string poi) {
		List<string> ret = new List<string>(0);
		foreach (var kvp in _heroes) {
			if (kvp.Value.ProtoData.heroType == HeroType.Collectible && kvp.Value.ProtoData.heroHouse == poi) {
				ret.Add(kvp.Key);
			}
		}
		return ret;
	}

	/// <summary>
	/// Builds a new list on each call from the roster, keeping heroes whose IsAvailable is set.
	/// </summary>
	public List<HeroBehavior> AvailableHeroes {
		get {
			List<HeroBehavior> ret = new List<HeroBehavior>(0);
			foreach (var kvp in _heroes) {
				HeroBehavior hero = kvp.Value;
				if (hero.IsAvailable) {
					ret.Add(hero);
				}
			}
			return(ret);
		}
	}

	/// <summary>
	/// Counts a hero as unlocked when it is either available or currently exploring.
	/// </summary>
	public List<HeroBehavior> UnlockedHeroes {
		get {
			List<HeroBehavior> ret = new List<HeroBehavior>(0);
			foreach (var kvp in _heroes) {
				HeroBehavior hero = kvp.Value;
				if (hero.IsAvailable || hero.IsExploring) {
					ret.Add(hero);
				}
			}
			return(ret);
		}
	}

	#region Unity Messages

	/// <summary>
	/// The exact-type check keeps an instance of a derived type from taking over the static
	/// Instance.
	/// </summary>
	public HeroManager()
	{
		if (this.GetType() == typeof(HeroManager))
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Every event subscribed here is unsubscribed in OnDestroy. OnEntitiesLoaded also unsubscribes
	/// itself after its first call.
	/// </summary>
	public void Awake() {
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
		ProtoExpressionInit();

		AllianceManager.AllianceZaldeLinChange += OnAllianceZaldeLinChange;
		SVEntityChunkManager.LoadAddedEntitiesComplete += OnEntitiesLoaded;
		SVGameManager.VisitModeChanging += OnVisitModeChanging;
		SVGameManager.VisitModeChanged += OnVisitModeChanged;
	}

	/// <summary>
	/// Only entering visit mode hides heroes; leaving it is handled by OnVisitModeChanged, which
	/// puts them back.
	/// </summary>
	void OnVisitModeChanging(bool visitMode) {
		if (visitMode) {
			foreach (var hero in _heroes.Values) {
				hero.HideCharacter();
			}
		}
	}
	
	/// <summary>
	/// Leaving visit mode starts RestoreHeroLocations instead of moving heroes right away.
	/// </summary>
	void OnVisitModeChanged(bool visitMode) {
		if (!visitMode) {
			StartCoroutine(RestoreHeroLocations());
		}
	}

	/// <summary>
	/// Yields for two ends of frame before repositioning heroes.
	/// </summary>
	IEnumerator RestoreHeroLocations() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		UpdateHeroLocations();
	}

	/// <summary>
	/// Runs once: it unsubscribes itself, so later chunk loads do not repeat the cleanup. Heroes to
	/// destroy are gathered first and destroyed afterwards, because DestroyHero removes entries
	/// from _heroes.
	/// </summary>
	private void OnEntitiesLoaded()
	{
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		HeroHouse.FindHayBales(SVEntitiesManager.Instance.gameObject.transform.root);

		var heroesToDestroy = new List<HeroBehavior>(0);
		// Iterates over a copy of the roster values rather than over the dictionary itself.
		var heroes = _heroes.Values.ToList<HeroBehavior>();
		foreach (var hero in heroes) {
			// destroy expired visiting heroes
			if (!hero.IsPlayers) {
				if (hero.CurrentState == HeroState.EXPIRED) {
					heroesToDestroy.Add(hero);
				}
			}
			// destroy expired player temp heroes
			else if (hero.ProtoData.isTemp && hero.CurrentState == HeroState.EXPIRED) {
				heroesToDestroy.Add(hero);
			}
		}
		foreach (var hero in heroesToDestroy) {
			DestroyHero(hero.UniqueId);
		}
		heroesToDestroy.Clear();

		// Locations are refreshed before missing heroes are added; each added hero triggers its
		// own refresh through SpawnAndIntroduceLocalHero. Render sorting only starts after this
		// point.
		UpdateHeroLocations();
		AddMissingHeroes();

		StartCoroutine(PeriodicRenderSorting());
	}

	/// <summary>
	/// A quest counts when it is an FTUE quest with start actions and is either Complete or has the
	/// "&lt;questId&gt;_Purchased" flag set to 1. Each of its IntroduceLocalHero actions respawns
	/// its hero unless that hero is a dialog or temp hero, is already spawned, or has been replaced
	/// by a spawned overriding hero. If the hero exists and the quest is purchased but still
	/// Active, the FTUE is skipped instead.
	/// </summary>
	private void AddMissingHeroes() {
		foreach (ProtoQuest protoQuest in PelneVexDatabase.GetDataByType<ProtoQuest>().Values) {
			bool purchasedQuest = false;
			if (protoQuest.isFTUE && protoQuest.onStartActions != null && protoQuest.onStartActions.Length > 0) {
				if (protoQuest.runtimeState == ProtoQuestState.Complete) {
					purchasedQuest = true;
				} else if (InventoryHelper.GetFlag(protoQuest.id+"_"+"Purchased") == 1) {
					purchasedQuest = true;
				}
			}

			if (purchasedQuest) {
				foreach (PelneVexAction action in protoQuest.onStartActions) {
					if (action != null && action.actionType == "IntroduceLocalHero") {
						ProtoHero protoHero = GetProtoHero(action.param1);
						if (protoHero != null && (protoHero.heroType != HeroType.DialogHero) && !protoHero.isTemp) {
							HeroBehavior heroInstance = GetHero(action.param1);
							// overridenByHeroId comes from the map built in Start. A hero replaced
							// by a spawned overriding hero is therefore not spawned again.
							HeroBehavior overridenHeroInstance = GetHero(protoHero.overridenByHeroId);
							if (heroInstance == null && overridenHeroInstance == null) {
								SpawnAndIntroduceLocalHero(action.param1);
							} else if (InventoryHelper.GetFlag(protoQuest.id+"_"+"Purchased") == 1 && protoQuest.runtimeState == ProtoQuestState.Active) {
								FTUEManager.SkipFTUE(protoQuest);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds the reverse override map. If proto B has overrideHeroId "A" and A exists,
	/// A.overridenByHeroId becomes "B". When several protos override the same id, the last one
	/// iterated wins.
	/// </summary>
	private void Start() {
		_protoHeroes = PelneVexDatabase.GetDataByType<ProtoHero>();
		
		// build a map of which heros have been overriden
		foreach (var kvp in _protoHeroes) {
			ProtoHero proto = kvp.Value as ProtoHero;
			if (!string.IsNullOrEmpty(proto.overrideHeroId) && _protoHeroes.ContainsKey(proto.overrideHeroId)) {
				ProtoHero otherProto = _protoHeroes[proto.overrideHeroId];
				otherProto.overridenByHeroId = proto.id; 
			}
		}
	}

	/// <summary>
	/// Never ends on its own; it stops only when the coroutine is stopped or the component is
	/// destroyed.
	/// </summary>
	private IEnumerator PeriodicRenderSorting() {
		while (true) {
			yield return new WaitForSeconds(RenderSortingTime);
			RenderSorting();
		}
	}

	/// <summary>
	/// Moves the alliance state from RebuiltEmbassy on to GrantedFirstKnight; other states are
	/// ignored.
	/// </summary>
	private void OnAllianceZaldeLinChange(AllianceZaldeLin zaldeLin) {
		if (zaldeLin == AllianceZaldeLin.RebuiltEmbassy) {
			AllianceManager.CurrentAllianceZaldeLin = AllianceZaldeLin.GrantedFirstKnight;
		}
	}

	/// <summary>
	/// The maps are replaced with empty ones, but the hero GameObjects they referenced are not
	/// destroyed here.
	/// </summary>
	private void OnDestroy() {
		SVEntityChunkManager.LoadAddedEntitiesComplete -= OnEntitiesLoaded;
		SVGameManager.VisitModeChanging -= OnVisitModeChanging;
		SVGameManager.VisitModeChanged -= OnVisitModeChanged;
		AllianceManager.AllianceZaldeLinChange -= OnAllianceZaldeLinChange;
		_heroes = new Dictionary<string, HeroBehavior>();
		_houses = new Dictionary<string, HeroHouse>();
		_ruins = new Dictionary<string, RuinBehavior>();
		_ruinMastery = new Dictionary<string, RuinMastery>();
		Instance = null;
	}

	#endregion

	#region Registration of objects that are created

	/// <summary>
	/// Ignored in visit mode. With a duplicate id the first house stays registered, so
	/// MoveHeroesToHouse finds no heroes whose registered house is the one passed in.
	/// </summary>
	public void RegisterHouse(string houseId, HeroHouse house) {
		if (SVGameManager.VisitMode) return;
		
		SVEntitiesManager.Instance.MoveEntity(house.gameObject);
		if (!_houses.ContainsKey(houseId)) {
			_houses.Add(houseId, house);
		}

		MoveHeroesToHouse(house);
	}

	public void UnregisterHouse(string houseId) {
		if (SVGameManager.VisitMode) return;
		
		if (_houses.ContainsKey(houseId)) {
			_houses.Remove(houseId);
		}
	}

	/// <summary>
	/// Ignored in visit mode. A duplicate id keeps the first ruin, although the new ruin's entity
	/// is still moved.
	/// </summary>
	public void RegisterRuin(string locationId, RuinBehavior loc) {
		if (SVGameManager.VisitMode) return;
		SVEntitiesManager.Instance.MoveEntity(loc.gameObject);
		
		if (_ruins.ContainsKey(locationId)) {
			// might happen during a big scene refresh, ignore the issue
		} else {
			_ruins.Add(locationId, loc);
		}
	}

	public void UnregisterRuin(string locationId) {
		if (SVGameManager.VisitMode) return;
		
		if (_ruins.ContainsKey(locationId)) {
			_ruins.Remove(locationId);
		}
	}
	
	/// <summary>
	/// Counts ruins whose intro has been seen and that have no exploration time left.
	/// </summary>
	public int GetUnlockedAdventuresNotInProgress() {
		int count = 0;
		foreach (var ruin in _ruins.Values) {
			if (ruin.IntroSeen && ruin.SecondsRemainingForExploration <= 0) {
				count++;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Returns the proto ids of registered ruins whose intro has been seen.
	/// </summary>
	public List<string> GetUnlockedAdventureIds() {
		List<string> adventures = new List<string>(0);
		
		foreach(var ruin in _ruins.Values) {
			if (ruin.IntroSeen) {
				adventures.Add(ruin.ProtoData.id);
			}
		}
		
		return(adventures);
	}
	
	/// <summary>
	/// The comparison is inclusive: for mastery levels 2, 3 and 5 and a level of 3, the count is 2.
	/// </summary>
	public int GetMasteryAbove(int level) {
		int count = 0;
		foreach (var ruin in _ruins.Values) {
			if (ruin.MasteryLevel >= level) {
				count++;
			}
		}
		return count;
	}
	
	#endregion
	
	#region Lookups

	/// <summary>
	/// A null id is mapped to the empty string because Dictionary rejects null keys. An id that is
	/// not found returns null.
	/// </summary>
	public HeroBehavior GetHero(string id) {
		HeroBehavior h;
		_heroes.TryGetValue(id ?? string.Empty, out h);
		return h;
	}
	
	public ProtoHero GetProtoHero(string id) {
		ProtoHero h;
		_protoHeroes.TryGetValue(id ?? string.Empty, out h);
		return h;
	}

	public HeroHouse GetHouse(string houseId) {
		HeroHouse h;
		_houses.TryGetValue(houseId ?? string.Empty, out h);
		return h;
	}
	
	/// <summary>
	/// Only PrizedAnimal ruins get a stored, saved record. A null or other ruin gets a new object
	/// on every call, so values written to it are not kept.
	/// </summary>
	public RuinMastery GetRuinMastery(ProtoRuin protoRuin) {
		if (protoRuin != null && protoRuin.ruinType == RuinType.PrizedAnimal) {
			string ruinId = protoRuin.id;
			
			if (!_ruinMastery.ContainsKey(ruinId)) {
				_ruinMastery.Add(ruinId, new RuinMastery());
			}
			
			return(_ruinMastery[ruinId]);
		}
		
		return new RuinMastery();
	}
	
	public RuinBehavior GetRuin(string locationId) {
		RuinBehavior h;
		_ruins.TryGetValue(locationId ?? string.Empty, out h);
		return h;
	}
	
	/// <summary>
	/// Performs the same lookup as GetRuin.
	/// </summary>
	public RuinBehavior GetLocation(string locationId) {
		RuinBehavior rb;
		_ruins.TryGetValue(locationId ?? string.Empty, out rb);
		return rb;
	}

	/// <summary>
	/// Orders heroes by LastExplorationIndex, which SendHeroesOnExploration assigns in send order,
	/// so ids come back in the order they were sent.
	/// </summary>
	public List<string> GetHeroesAtLocation(string locationId) {
		List<HeroBehavior> heroList = new List<HeroBehavior>(0);
		foreach (HeroBehavior h in _heroes.Values)
		{
			if (h.LocationId == locationId)
			{
				heroList.Add(h);
			}
		}
		heroList.Sort(delegate(HeroBehavior x, HeroBehavior y)
		{
			return x.LastExplorationIndex.CompareTo(y.LastExplorationIndex);
		}
		);
		return heroList.Select(x => x.UniqueId).ToList<string>();
	}
	#endregion

	#region Other Systems

	/// <summary>
	/// The limit comes from the setting and drops by one while IntroduceFarmHand is running, but
	/// never below 1. Heroes are sorted by distance only when the roster has reached the limit, a
	/// main camera exists and its forward ray hits the y=0 ground plane. Otherwise dictionary order
	/// is used.
	/// </summary>
	private void RenderSorting() {
		MaxHeroesToRender = (int) PelneVexDatabase.GetSetting("MaxHeroesToRender");
		
		if (MaxHeroesToRender > 1 && IntroduceFarmHand.IsRunning())
			MaxHeroesToRender --;
		
		List<HeroBehavior> heroList = _heroes.Values.ToList<HeroBehavior>();
		int renderCount = 0;

		if (_heroes.Count >= MaxHeroesToRender && Camera.main != null) {
			Transform trans = Camera.main.transform;
			Ray screenCenterRay = new Ray(trans.position, trans.forward);
			float dist = 0f;
			Plane groundPlane = new Plane(Vector3.up, Vector3.zero);

			if (groundPlane.Raycast(screenCenterRay, out dist)) {
				// The point where the camera's forward ray meets the ground, so heroes are ranked
				// by distance from the ground point along the camera's view direction.
				Vector3 groundIntersection = trans.position + (trans.forward * dist);

				foreach (HeroBehavior hero in heroList) {
					hero.RenderSort = Vector3.Distance(groundIntersection, hero.RenderLoc);
				}

				heroList.Sort(delegate(HeroBehavior x, HeroBehavior y) {
					return x.RenderSort.CompareTo(y.RenderSort);
				});
			}
		}

		foreach (HeroBehavior hero in heroList) {
			// On the first pass the short-circuit leaves renderCount untouched and every hero
			// renders. After that, with a limit of 12 and 15 sorted heroes, the nearest 12 render
			// and the other 3 do not.
			if (_firstRenderSort || renderCount++ < MaxHeroesToRender) {
				// The flag is written only when its value actually changes.
				if (!hero.RenderFlag) {
					hero.RenderFlag = true;
				}
			} else {
				if (hero.RenderFlag) {
					hero.RenderFlag = false;
				}
			}
		}

		_firstRenderSort = false;
	}

	/// <summary>
	/// Re-sorts rendering and hides every house's thought bubbles, then places each hero. BUSY
	/// heroes get slot -1 but keep their LocationId. Player heroes take a slot in their proto's
	/// house, visiting heroes take a hay bale slot, and expired visiting heroes are skipped
	/// entirely.
	/// </summary>
	public void UpdateHeroLocations() {
		RenderSorting();

		foreach (HeroHouse house in _houses.Values) {
			house.HideThoughtBubbles();
		}

		foreach (HeroBehavior hero in _heroes.Values) {
			int houseIndex = -1;

			if (hero.CurrentState != HeroState.BUSY) { //dont reset farm hand location if they are farming
				if (hero.IsPlayers) {
					HeroHouse house = GetHouse(hero.ProtoData.heroHouse);
		
					if (house != null) {
						houseIndex = house.GetLocationIndex(hero);
					}
				}
				else {
					if (hero.CurrentState == HeroState.EXPIRED) continue;
					if (HeroHouse.HayBales != null) {
						houseIndex = HeroHouse.GetHayBaleLocationIndex(hero.LocationIndex);
					}
				}
			}
			
			hero.SetLocation(hero.LocationId, houseIndex);
		}
	}

	/// <summary>
	/// Repositions only heroes whose proto house resolves to this house; non-player and BUSY heroes
	/// get slot -1.
	/// </summary>
	public void MoveHeroesToHouse(HeroHouse house) {
		if (house == null) return;
		
		foreach (HeroBehavior hero in _heroes.Values) {
			if (GetHouse(hero.ProtoData.heroHouse) != house) {
				continue;
			}

			int houseIndex = -1;

			if (hero.CurrentState != HeroState.BUSY && hero.IsPlayers) {
				houseIndex = house.GetLocationIndex(hero);
			}
			
			hero.SetLocation(hero.LocationId, houseIndex);
		}
	}
	
	/// <summary>
	/// Does nothing unless the ruin is registered and exploring. The index counts only heroes that
	/// were found, e.g. ids [a, missing, b] give a 0 and b 1.
	/// </summary>
	public void SendHeroesOnExploration(List<string> exploringHeroes, string locationId) {
		RuinBehavior locBehavior = GetRuin(locationId);

		if (locBehavior == null || !locBehavior.IsExploring) {
			return;
		}
		int count = 0;
		foreach (string exploringHeroId in exploringHeroes) {
			HeroBehavior exploringHero = GetHero(exploringHeroId);
			
			if (exploringHero != null) {
				exploringHero.SetIntroductionFlag(false);
				exploringHero.SetLocation(locationId, -1);
				exploringHero.LastExplorationTime = SVTime.CurrentUnix();
				exploringHero.LastExplorationIndex = count++;
				// Knights lose the expiry notification that SetupExpiringNotif registered under
				// their unique id.
				if (exploringHero.ProtoData.heroType == HeroType.Knight) {
					LocalNotificationManager.Instance.RemoveLocalNotification(exploringHero.UniqueId);
				}
			}
		}
		
		UpdateHeroLocations();
	}
	
	/// <summary>
	/// Clears each found hero's location. For a player hero that has been overridden, the
	/// overriding hero is spawned if it is not spawned yet, its proto exists and its market item is
	/// granted. Visiting heroes are marked spent and destroyed only after locations are refreshed,
	/// and a free knight also moves the alliance state to UsedFirstKnight.
	/// </summary>
	public void SendHeroesToFarmHouse(List<string> exploringHeroes) {
		List<HeroBehavior> heroesToEliminate = new List<HeroBehavior>(0);
		
		foreach (string exploringHeroId in exploringHeroes) {
			HeroBehavior exploringHero = GetHero(exploringHeroId);
			
			if (exploringHero != null) {
				exploringHero.SetLocation(string.Empty, -1);

				// re-spawn hero from its corresponding proto specs
				if (exploringHero.IsPlayers && !string.IsNullOrEmpty(exploringHero.ProtoData.overridenByHeroId)) {
					string overridenHeroId = exploringHero.ProtoData.overridenByHeroId;
					HeroBehavior overridenHero = GetHero(overridenHeroId);
					if (overridenHero == null && _protoHeroes.ContainsKey(overridenHeroId)) {
						IProtoMarketItem overridenHeroMarketProto = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem>(overridenHeroId);
						if (overridenHeroMarketProto.isGranted) {
							SpawnAndIntroduceLocalHero(overridenHeroId);
						}
					}
				}
				
				// queue visiting farm hands for expire/destruction
				if (!exploringHero.IsPlayers) {
					heroesToEliminate.Add(exploringHero);
				}
			}
		}
		
		UpdateHeroLocations();
		
		foreach (HeroBehavior heroToEliminate in heroesToEliminate) {
			heroToEliminate.IsSpent = true;
			
			if (heroToEliminate.IsFreeKnight) {
				AllianceManager.CurrentAllianceZaldeLin = AllianceZaldeLin.UsedFirstKnight;
			}
			
			DestroyHero(heroToEliminate.UniqueId);
		}
	}

	#endregion

	#region Hero Spawning/Lifecycle

	/// <summary>
	/// uniqueId is the roster key and heroId picks the proto. An existing hero is returned
	/// unchanged. An unknown proto id is logged and null is returned.
	/// </summary>
	private HeroBehavior SpawnAndRegisterHero(string uniqueId, string heroId, Vector3 position) {
		HeroBehavior hero = GetHero(uniqueId);

		if (hero == null) {
			if (_protoHeroes.ContainsKey(heroId)) {
				ProtoHero proto = _protoHeroes[heroId] as ProtoHero;
				GameObject prefab = SVAssetManager.Load<GameObject>(proto.prefab);
				
				hero = SVEntitiesManager.CreateEntity(prefab, position, 1f ).GetComponent<HeroBehavior>();
				hero.UniqueId = uniqueId;
				hero.DataScript.ProtoInstanceName = heroId;
				_heroes.Add(uniqueId, hero);
			}
			else {
				SVDebugLog.SplunkLog("AllianceKnightsManager.SpawnFarmHand", "HeroManager missing heroid " + heroId);
			}
		}
		
		return hero;
	}
	
	// for local player heroes 
	private HeroBehavior SpawnAndRegisterLocalHero(string heroId, Vector3 position, 
	                                               long expirationTime = -1L, bool skipExpirationEvaluation = false) {
		// If this hero has been overridden and the overriding hero is spawned, it is returned
		// without being reset. Otherwise it is fetched or created, then marked as the player's,
		// and its level unlock and last exploration time are reset.
		HeroBehavior hero = GetHero(heroId);

		// return existing overriden heroes
		if (hero != null && !string.IsNullOrEmpty(hero.ProtoData.overridenByHeroId) && GetHero(hero.ProtoData.overridenByHeroId) != null) {
			return(hero);
		}

		hero = SpawnAndRegisterHero(heroId, heroId, position);

		hero.IsPlayers = true;
		hero.levelUnlock = GetLevelUnlock(heroId);
		hero.LastExplorationTime = SVTime.CurrentUnix();
		
		if (hero != null) {
			// set expiration if set or if proto has timeout components
			if (expirationTime != -1L || hero.ProtoData.limitedTimeDuration != null) {
				// only evaluate the proto time cost if we have to
				if (!skipExpirationEvaluation) {
					expirationTime = expirationTime == -1L ? SVTime.CurrentUnix() + hero.ProtoData.limitedTimeDuration.EvaluateOrDefault(-1) : expirationTime;
					hero.ExpirationTime = expirationTime;
				}
				
				hero.StartTime = SVTime.CurrentUnix();
				SetupExpiringNotif(hero);
			}
		}
		
		SVGameNotifications.RaiseHeroRosterUpdate();
		
		return(hero);
	}
	
	// this is intended only for spawning local permanent heroes
	// if we didn't do this we could spawn the hero before introduction
	// and have an incorrect LastExplorationTime
	public HeroBehavior SpawnAndIntroduceLocalHero(string heroId, long expirationTime = -1L) {
		// An already spawned hero is returned with no side effects. Missing or dialog protos
		// return null. If this proto overrides a spawned hero that is not exploring, that hero is
		// destroyed and an override dialog is queued. An exploring hero is left in place.
		HeroBehavior hero = GetHero(heroId);
		
		if (hero != null) {
			return hero;
		}
		
		ProtoHero protoHero = GetProtoHero(heroId);

		if (protoHero == null || protoHero.heroType == HeroType.DialogHero) {
			return null;
		}
		
		if (!string.IsNullOrEmpty(protoHero.overrideHeroId) && _heroes.ContainsKey(protoHero.overrideHeroId)) {
			HeroBehavior heroToOverride = _heroes[protoHero.overrideHeroId];
			if (heroToOverride != null) {
				if (!heroToOverride.IsExploring) {
					DestroyHero(protoHero.overrideHeroId);
					SVDialog dialog = SVUIManager.Instance.GetCustomDialogPrefab<HeroOverrideDialog>();
					if (dialog != null) {
						SVUIManager.Instance.QueueOrOpenDialog(dialog, false, delegate(GameObject dialogObj, object data) {
							HeroOverrideDialog overrideDialog = dialogObj.GetComponent<HeroOverrideDialog>();
							if (overrideDialog != null) {
								overrideDialog.Setup(heroToOverride.ProtoData, protoHero);
							}
						});
					}
				}
			}
		}
		
		hero = SpawnAndRegisterLocalHero(heroId, Vector3.zero, expirationTime);
		
		SVGameNotifications.RaiseUnlockHero(GetProtoHero(heroId), _heroes.Count);

		// The introduction flag is raised only for the duration of the location refresh.
		hero.SetIntroductionFlag(true);
		UpdateHeroLocations();
		hero.SetIntroductionFlag(false);

		// if we are spawning the hero
		// and they are not already in our inventory
		// add them because they are deemed to be "adopted"
		SVPlayer player = SVPlayer.Instance;
		// Adds one unit to the "items" inventory and requests a save only when the player holds
		// none of this hero.
		if (player != null) {
			SVInventory inventory = player.GetInventory("items");
			if (inventory.GetCount(heroId) == 0) {
				inventory.Add(heroId, 1, "SpawnHero");
				SVGameManager.RequestSaveUserBlob();
			}
		}

		return hero;
	}
	
	/// <summary>
	/// An unknown id does nothing. Removing a temp hero also removes one inventory unit, but only
	/// when the count is at least the proto's maxInstances. The roster update is raised after the
	/// GameObject is destroyed.
	/// </summary>
	public void DestroyHero(string heroId) {
		HeroBehavior hero;

		if (_heroes.TryGetValue(heroId, out hero)) {
			_heroes.Remove(heroId);

			if(hero != null)
			{
				if(hero.ProtoData.isTemp)
				{
					// remove that temp version in inventory
					SVPlayer player = SVPlayer.Instance;
					if (player != null && InventoryHelper.Items != null && InventoryHelper.Items.GetCount(heroId) >= hero.ProtoData.maxInstances) {
						InventoryHelper.Items.Remove(heroId, 1, "SpawnHero", null);
						SVGameManager.RequestSaveUserBlob();
					}
				}
				GameObject.Destroy(hero.gameObject);
				SVGameNotifications.RaiseHeroRosterUpdate();
			}
		}
	}
	
	/// <summary>
	/// With AllowDupes false, returns null when any visiting hero's id contains both "protoId_" and
	/// "ownerPlayerId_". The random suffix keeps repeated spawns for the same owner under separate
	/// ids. After registering, the hero is placed and a toaster names the sender, or an
	/// unknown-player label when no name is given.
	/// </summary>
	public HeroBehavior SpawnAndRegisterVisitingHero(
		string protoId, string ownerPlayerId, long expirationTime, 
		string playerName = null, string playerPic = null, bool AllowDupes = true
	) {
		// look for existing hero
		if (!AllowDupes) {
			// loop through all instances
			// and check with protoId and playerId to see if there is already a unique instance
			// instances are being passed in the format "protoId_playerId_uniqueId"
			foreach (HeroBehavior hero in VisitingHeroes)
			{
				if(hero.UniqueId.Contains(protoId + "_") && hero.UniqueId.Contains(ownerPlayerId + "_"))
				{
					return null;
				}
			}
		}
		
		// create new visiting hero after making sure there is not an existing instance
		
		// unique identifier is namespaced in the format of: protoId_playerId_uniqueId
		// this must be in this order due to the id being split in a specific order elsewhere for uniqueness
		string heroId = protoId + "_" + ownerPlayerId + "_" + UnityEngine.Random.value; 
		Vector3 position = Vector3.zero;
		HeroBehavior visitingHero = SpawnAndRegisterHero(heroId, protoId, position);
		visitingHero.UniqueId = heroId;
		visitingHero.PlayerId = ownerPlayerId;
		visitingHero.IsPlayers = false;
		visitingHero.ExpirationTime = expirationTime;
		visitingHero.StartTime = SVTime.CurrentUnix();
		visitingHero.PlayerName = playerName;
		visitingHero.PlayerPic = playerPic;
		
		SetupExpiringNotif(visitingHero);
		//notify to update hero panel
		SVGameNotifications.RaiseHeroRosterUpdate();
		UpdateHeroLocations();
		
		ToasterHelper.ShowInfoToaster(ZLoc.T2("Dialogs", "Knights_ReceivedFromUser", "user", ZLoc.TN(string.IsNullOrEmpty(playerName) ? ZLoc.T("Dialogs", "UnknownPlayer") : playerName, "common")), 3f);
		
		return (visitingHero);
	}
	
	/// <summary>
	/// Schedules a notification minSeconds before expiry, and only when StartTime is set and at
	/// least minSeconds remain. For example, with a minimum of 600 and expiry at 5000, it fires at
	/// 4400.
	/// </summary>
	public void SetupExpiringNotif(HeroBehavior hero) {
		long minSeconds = (int) PelneVexDatabase.GetSetting("KnightNotifMinimumSeconds");
		
		// if we have an expiration time and we have enough time to be notified before timeout
		// we queue a notif to let the player know that their hero is soon expiring (AE020)
		if ((hero.StartTime > 0) && SVTime.SecondsUntil(hero.ExpirationTime) >= minSeconds) {
			string heroName = ZLoc.T2("App", "heroExpiringSoon", "name", ((ProtoData)hero.ProtoData).GetItemName());
			LocalNotif notif = new LocalNotif(hero.UniqueId, 3, heroName, (long)(hero.ExpirationTime - minSeconds), "timer_expiring", "guest", hero.ProtoData.id, null, null);
			LocalNotificationManager.Instance.SetLocalNotification(notif);
		}
	}
	
	/// <summary>
	/// Free knights use owner id "0" and expire KnightVisitDurationSeconds from now.
	/// </summary>
	public void SpawnAndRegisterFreeKnight(string protoId) {
		SpawnAndRegisterVisitingHero(protoId, "0", 
			SVTime.CurrentUnix() + AllianceKnightsManager.KnightVisitDurationSeconds, null, null);
	}
	
	/// <summary>
	/// Reads "uid" and "pid" from the "st" section. When SpawnAndRegisterHero cannot resolve a
	/// proto, it logs and returns null, and that entry is skipped rather than restored.
	/// </summary>
	public HeroBehavior RestoreVisitingHeroFromHash(Dictionary<string, object> hash) {
		Dictionary<string, object> data = hash.GetDictionary("st");
		
		string uniqueId = data.GetOrDefault("uid", (string)null);
		string ownerPlayerId = data.GetOrDefault("pid", (string)null);
		
		// skip missing proto heroes because there are players that need to delete this data
		// from their cloud saves
		Vector3 position = Vector3.zero;
		HeroBehavior visitingHero = SpawnAndRegisterHero(uniqueId, ownerPlayerId, position);
		if (visitingHero != null) {
			visitingHero.RestoreFromBlobData(hash);
			visitingHero.IsPlayers = false;
		}
		SVGameNotifications.RaiseHeroRosterUpdate();
		return (visitingHero);
	}
	#endregion
	
	/// <summary>
	/// Returns the first proto, in dictionary order, whose unlockWithRuin matches, or null if none
	/// does.
	/// </summary>
	public string GetHeroUnlockedWithRuin(string ruinId) {
		foreach (var protoHero in _protoHeroes.Values) {
			if (ruinId == protoHero.unlockWithRuin) {
				return protoHero.id;
			}
		}
		
		return null;
	}
	
	public string GetUnlockWithRuin(string heroId) {
			ProtoHero proto = GetProtoHero(heroId);
			if (proto != null && !string.IsNullOrEmpty(proto.unlockWithRuin)) {
				return proto.unlockWithRuin;
			}
		return null;
	}
	
	/// <summary>
	/// Uses the unlocking ruin's market level when that item is shown in the market, and otherwise
	/// the registered ruin's level. When neither applies, it falls back to the hero proto's own
	/// level, then to 0.
	/// </summary>
	public int GetLevelUnlock(string heroId) {
		string unlockWithRuin = GetUnlockWithRuin(heroId);
		if (unlockWithRuin != null) {
			IProtoMarketItem unlockInMarket = PelneVexDatabase.GetDataByTypeAndId<IProtoMarketItem> (unlockWithRuin);
			if (unlockInMarket != null && unlockInMarket.showInMarket) {
				return unlockInMarket.levelUnlock;
			} else {
				RuinBehavior unlockInRuin = GetRuin (unlockWithRuin);
				if (unlockInRuin != null) {
					return unlockInRuin.levelUnlock;
				}
			}
		}
		IProtoMarketItem hero = GetProtoHero (heroId);
		if (hero != null) {
			return hero.levelUnlock;
		}
		return 0;
	}
	
	/// <summary>
	/// Bands by type: temp and LimitedTime use sortPriority as is, Knight adds 10, Cat 100, Dog
	/// 1000 and other types 10000. A null proto gets 99999. For example, a Cat with sortPriority 5
	/// gets 105.
	/// </summary>
	private int GetHeroSortPriority(ProtoHero protoHero) {
		int priority = 99999;

		if (protoHero != null) {
			if (protoHero.isTemp) {
				priority = protoHero.sortPriority;
			}
			else if (protoHero.heroType == HeroType.Knight) {
				priority = protoHero.sortPriority + 10;
			}
			else if (protoHero.heroType == HeroType.Cat) {
				priority = protoHero.sortPriority + 100;
			}
			else if (protoHero.heroType == HeroType.Dog) {
				priority = protoHero.sortPriority + 1000;
			}
			else if (protoHero.heroType == HeroType.LimitedTime) {
				priority = protoHero.sortPriority;
			} else {
				priority = protoHero.sortPriority + 10000;
			}
		}

		return priority;
	}

	/// <summary>
	/// Temp heroes come first, then available heroes, then lower band priority. Ids that are not
	/// spawned fall back to their database proto and count as unavailable. The first two checks
	/// return -1 or 1, never 0.
	/// </summary>
	public int CompareHero(string heroId1, string heroId2) {
		HeroBehavior hero1 = GetHero(heroId1);
		HeroBehavior hero2 = GetHero(heroId2);
		
		ProtoHero proto1 = hero1 == null ? PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(heroId1) : hero1.ProtoData;
		ProtoHero proto2 = hero2 == null ? PelneVexDatabase.GetDataByTypeAndId<ProtoHero>(heroId2) : hero2.ProtoData;
		
		int hero1SortOrder = (proto1 != null && proto1.isTemp) ? -1 : 1;
		int hero2SortOrder = (proto2 != null && proto2.isTemp) ? -1 : 1;
		
		if (hero1SortOrder != hero2SortOrder) {
			return hero1SortOrder;
		}
		
		// the ones that are available (idle knights) are sorted first
		int hero1Avail = (hero1 != null) && (hero1.IsAvailable) ? -1 : 1;
		int hero2Avail = (hero2 != null) && (hero2.IsAvailable) ? -1 : 1;

		if (hero1Avail != hero2Avail) {
			return hero1Avail;
		}
		
		int order1 = GetHeroSortPriority(proto1);
		int order2 = GetHeroSortPriority(proto2);

		return order1.CompareTo(order2);	
	}

	#region Blob Save/Restore
	/// <summary>
	/// Layout: "heroes" maps roster keys to each hero's own blob, and "mastery" maps ruin ids to
	/// their mlevel and mpoints.
	/// </summary>
	public BlobSaveDictionary GetBlobDataToSave() {
		BlobSaveDictionary ht = new BlobSaveDictionary();
		
		BlobSaveDictionary heroSection = new BlobSaveDictionary();
		ht.Add("heroes", heroSection);
		foreach (KeyValuePair<string, HeroBehavior> kvp in _heroes) {
			heroSection.Add(kvp.Key, kvp.Value.GetBlobDataToSave());
		}
		
		BlobSaveDictionary masterySection = new BlobSaveDictionary();
		ht.Add("mastery", masterySection);
		foreach (var kvp in _ruinMastery) {
			BlobSaveDictionary d = new BlobSaveDictionary();
			masterySection.Add(kvp.Key, d);
			d.Add("mlevel", kvp.Value.MasteryLevel);
			d.Add("mpoints", kvp.Value.MasteryPoints);
		}
		
		return ht;
	}
	
	/// <summary>
	/// Non-knight protos are respawned as local heroes with their saved expiry kept, hidden, and
	/// then restored. Knights and unknown ids go through the visiting-hero path. Exploring heroes
	/// whose ruin proto, prefab or RuinBehavior cannot be found are sent back to the farm house.
	/// </summary>
	public void RestoreFromBlobData(Dictionary<string, object> ht) {
		Dictionary<string, object> heroSection = ht.GetDictionary("heroes");
		if (heroSection != null) {
			List<string> errorHeroes = new List<string> ();
			foreach (var kvp in heroSection) {
				Dictionary<string, object> d = kvp.Value as Dictionary<string, object>;
				ProtoHero protoHero = PelneVexDatabase.GetDataByTypeAndId<ProtoHero> (kvp.Key);
				HeroBehavior hero = null;
				//all these heroes are permanent.
				if (protoHero != null && protoHero.heroType != HeroType.Knight) {
					hero = SpawnAndRegisterLocalHero (kvp.Key, Vector3.zero, -1, true);
					hero.SetVisibility (false);
					hero.RestoreFromBlobData (d);
				} 
				else {
					if (protoHero != null) {
						SVDebugLog.SplunkLogSampled("HeroManager.RestoreFromBlobData Correcting a permanent knight hero " + protoHero.id);
					}
					
					hero = RestoreVisitingHeroFromHash (d);
				}
				if (hero != null && hero.IsExploring) {
					ProtoRuin ruins = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin> (hero.LocationId);
					GameObject ruinPrefab = ruins == null ? null : SVAssetManager.Load<GameObject> (ruins.prefab);
					RuinBehavior ruin = ruinPrefab == null ? null : ruinPrefab.GetComponent<RuinBehavior> ();
					if (ruins == null || ruinPrefab == null || ruin == null) {
						errorHeroes.Add (hero.UniqueId);
					}
				}
			}
			// Failed heroes are gathered first and sent back only after the whole hero section has
			// been restored.
			if (errorHeroes.Count > 0) {
				SendHeroesToFarmHouse (errorHeroes);
			}
		}
		
		Dictionary<string, object> sectionMastery = ht.GetDictionary("mastery");
		if (sectionMastery != null) {
			// Mastery is cleared and rebuilt from saved data for known ruins only. Through
			// GetRuinMastery, only PrizedAnimal ruins actually keep the restored values.
			_ruinMastery.Clear();
			foreach (var kvp in sectionMastery) {
				ProtoRuin protoRuin = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(kvp.Key);
				if (protoRuin != null) {
					var d = kvp.Value as Dictionary<string, object>;
					
					RuinMastery ruinMastery = GetRuinMastery(protoRuin);
					ruinMastery.MasteryLevel = d.GetOrDefault<string, int>("mlevel", 0);
					ruinMastery.MasteryPoints = d.GetOrDefault<string, int>("mpoints", 0);
				}
			}
		}
	}
	#endregion
	
	#region ProtoExpression

	/// <summary>
	/// Holds the mastery points and level for one ruin; saved as "mpoints" and "mlevel".
	/// </summary>
	public class RuinMastery {
		public int MasteryPoints;
		public int MasteryLevel;
	}
	
	/// <summary>
	/// Registers three functions for proto expressions, each taking one id argument.
	/// </summary>
	[ProtoExpressionMethodTableSetup]
	static void ProtoExpressionInit() {
		ProtoExpression.RegisterFunction("getHeroExpirationTime", "'heroId'", expirationTime);
		ProtoExpression.RegisterFunction("getHeroHouseVisualIndex", "'houseId'", getHeroHouseVisualIndex);
		ProtoExpression.RegisterFunction("isHeroUnlocked", "'heroId'", isHeroUnlockedExpression);
	}

	/// <summary>
	/// Returns 0 when there is no manager or no spawned hero with this id.
	/// </summary>
	public static long expirationTime(string heroId) {
		if (Instance == null) return 0;

		HeroBehavior hero = Instance.GetHero(heroId);

		if (hero == null) return 0;
		
		return hero.ExpirationTime;
	}
	
	public static object expirationTime(ProtoExpressionEvalContext evalContext, object[] args) {
		ProtoExpression.CheckArgCount("getHeroExpirationTime", args, "heroId");
		return expirationTime( args[0] as string );
	}

	/// <summary>
	/// True only when a hero with this id is spawned; false when there is no manager.
	/// </summary>
	public static object isHeroUnlockedExpression(ProtoExpressionEvalContext evalContext, object[] args) {
		ProtoExpression.CheckArgCount("isHeroUnlockedExpression", args, "heroId");
		
		if (Instance == null) {
			return false;
		}
		
		string heroId = args[0] as string;
		HeroBehavior hero = Instance.GetHero(heroId);
		
		return hero != null;
	}
	
	/// <summary>
	/// Returns 0 for an empty id or a house that is not registered; otherwise returns the house's
	/// visual index.
	/// </summary>
	public static object getHeroHouseVisualIndex(ProtoExpressionEvalContext evalContext, object[] args) {
		ProtoExpression.CheckArgCount("getHeroHouseVisualIndex", args, "heroHouseId");

		var houseId = args[0] as string;
		if (string.IsNullOrEmpty(houseId)) {
			return 0;
		}
		
		var house = Instance.GetHouse(houseId);
		if (house == null) {
			return 0;
		}
		return house.VisualIndex;
	}
	#endregion
}
