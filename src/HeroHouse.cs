/*
 * Manages one house where heroes stand. It resolves its ProtoHeroHouse, instantiates the visual
 * prefab chosen by an unlock expression or saved index, and collects that visual's FarmTendStart
 * children as stand positions. Start registers the house with HeroManager by proto id, and hero
 * unlocks, house update notifications and blob loads rebuild the visual and positions.
 * GetLocationIndex hands a hero one of the positions matching its type, skipping positions
 * reserved for specific heroes and ordering the remaining visitors by last exploration time.
 * Static helpers find hay bales and a catamaran under a scene root and give visiting heroes free
 * hay bale slots. Taps on temp or pet houses open an intro MOTD, the market or the house dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HeroHouse : SVTouchBehavior
{


    /// <summary>
    /// The different possible versions of the farm house visual. 
    /// </summary>
    public List<GameObject> FarmHouseVisualPrefabs = new List<GameObject>(0);

    /// <summary>
    /// Chosen by the unlock expression or loaded from blob data under the key id + "visualLevel",
    /// and used directly as an index into FarmHouseVisualPrefabs.
    /// </summary>
    private int _visualIndex = 0;
    public int VisualIndex { get { return _visualIndex; } }

    /// <summary>
    /// Read only when ProtoData has to be built because the data script holds no ProtoHeroHouse;
    /// each entry becomes one allowed hero type.
    /// </summary>
    public HeroType[] HeroType;

    // Hack to know which character to select/escort in the intro animation.
    public bool ContainsIntroduceScript;
    /// <summary>
    /// The live copy of the chosen prefab, parented to this house; every setup destroys it and
    /// makes a new one.
    /// </summary>
    private GameObject _farmHouseVisual;

    // The transform of the knight to move to the farm house before
    // escorting him to the new house.
    public GameObject HeroIntroStart;

    /// <summary>
    /// The transforms at each location where a hero can stand. If not heroes are staying
    /// in the house, this list should be empty since neither a visual nor walk positions
    /// are necessary for when the knight is explorng all the time.
    /// </summary>
    public List<GameObject> FarmHand_Positions = new List<GameObject>(0);

    /// <summary>
    /// The camera should be positioned on the house at this location on the screen.
    /// Percentage [-1, 1].
    /// </summary>
    public Vector2 CameraOffset = Vector2.zero;

    /// <summary>
    /// The camera should be this distance away from the house.
    /// </summary>
    public float CameraDistance = 3500;

    private ProtoHeroHouse _protoData = null;
    public string protoId = String.Empty; //set in the editor for houses not added dynamically

    public ProtoHeroHouse ProtoData
    {
        get
        {
            // Resolved lazily and cached once non-null. An editor protoId wins, then a
            // ProtoHeroHouse on the SVDataScript. Otherwise a new proto is built with the script
            // data's id and one TypeOfHero per HeroType entry. With no protoId and no data script
            // it stays null, and the next read tries again.
            if (_protoData == null)
            {
                if (!String.IsNullOrEmpty(protoId))
                {
                    _protoData = PelneVexDatabase.GetDataByTypeAndId<ProtoHeroHouse>(protoId);
                    
                }
                else
                {
                    SVDataScript ds = GetComponent<SVDataScript>();
                    if(ds != null)
                    {
                        ProtoData pd = ds.Data;
                        if(pd is ProtoHeroHouse)
                            _protoData = (ProtoHeroHouse)pd;
                        else
                        {
                            //create a custom one from this house's old-style data
                            _protoData = new ProtoHeroHouse();
                            _protoData.id = pd.id;

                            if (HeroType != null && HeroType.Length > 0)
                            {
                                for (int i = 0; i < HeroType.Length; i++)
                                {
                                    ProtoHeroHouse.TypeOfHero type = new ProtoHeroHouse.TypeOfHero();
                                    type.heroType = HeroType[i];
                                    _protoData.heroTypes.Add(type);
                                }
                            }
                        }
                    }
                }
            }
            return _protoData;
        }
    }

    [HideInInspector]
    public static HayBale[] HayBales;
    public static Catamaran Catamaran;

    public void Awake()
    {
        // These four subscriptions are undone in OnDestroy; the save and load handlers persist
        // this house's visual index.
        SVGameNotifications.UnlockHero += HandleHeroUnlocked;
        MiscVisitDataManager.Instance.SaveBlobData += OnSaveBlobData;
        MiscVisitDataManager.Instance.LoadBlobData += OnLoadBlobData;
        TormeVexNotifications.NeedToUpdateHeroHouses += OnNeedToUpdateHeroHouses;
    }

    public void Start()
    {
        // Positions are built before the house registers under the proto id that OnDestroy
        // unregisters.
        SetupVisualAndHeroPositions();
        HeroManager.Instance.RegisterHouse(ProtoData.id, this);        
    }

    private void HandleHeroUnlocked(ProtoHero hero, int totalUnlocked)
    {
        SetupVisualAndHeroPositions();
    }

    private void OnNeedToUpdateHeroHouses()
    {
        // Positions are rebuilt before HeroManager relocates heroes, because location indices
        // refer to the new position list.
        SetupVisualAndHeroPositions();
        HeroManager.Instance.UpdateHeroLocations();
    }

    /**
     * Each time you add or remove a knight, the visual could change.
     */
    private void SetupVisualAndHeroPositions() {

        // In visit mode the expression is skipped, so the index stays at the value loaded from
        // blob data, or 0.
        if((!SVGameManager.VisitMode) && !ProtoData.visualUnlockExpression.IsNullOrEmpty())
        {
            _visualIndex = ProtoData.visualUnlockExpression.EvaluateOrDefault(0);
        }

        if (_farmHouseVisual != null)
        {
            GameObject.Destroy(_farmHouseVisual);
            _farmHouseVisual = null;
        }

        if (FarmHouseVisualPrefabs != null && FarmHouseVisualPrefabs.Count > 0)
        {                        
			// _visualIndex must be below FarmHouseVisualPrefabs.Count, or this lookup throws.
			GameObject farmHouseVisualPrefab = FarmHouseVisualPrefabs[_visualIndex];

			if (farmHouseVisualPrefab != null)
			{
                _farmHouseVisual = GameObject.Instantiate(farmHouseVisualPrefab) as GameObject;
                if(_farmHouseVisual != null)
                {
    				_farmHouseVisual.transform.parent = this.transform;

                    FarmTendStart[] _farmTends = _farmHouseVisual.GetComponentsInChildren<FarmTendStart>();
                    // The set keeps each object once even when it carries several FarmTendStart
                    // components.
                    HashSet<GameObject> _farmHands = new HashSet<GameObject>();

    			    for (int i = 0; i < _farmTends.Length; i++) 
    			    {
                        _farmHands.Add(_farmTends[i].gameObject);
                    }
                    // The position list is replaced only when a visual was instantiated; with no
                    // prefabs, or a null prefab, the editor-assigned list stays.
                    FarmHand_Positions.Clear();
                    FarmHand_Positions.AddRange(_farmHands);
                }
			}
        }
    }

    void OnDestroy()
    {
        SVGameNotifications.UnlockHero -= HandleHeroUnlocked;

        if (HeroManager.Instance != null)
        {
            HeroManager.Instance.UnregisterHouse(ProtoData.id);
        }

        MiscVisitDataManager.Instance.SaveBlobData -= OnSaveBlobData;
        MiscVisitDataManager.Instance.LoadBlobData -= OnLoadBlobData;
        TormeVexNotifications.NeedToUpdateHeroHouses -= OnNeedToUpdateHeroHouses;
    }

    public void HideThoughtBubbles()
    {
        // Turns off the SVAttachUI on every position object that has one, skipping null entries.
        if (FarmHand_Positions != null)
        {
            for (int i = 0; i < FarmHand_Positions.Count; i++)
            {
                GameObject locGO = FarmHand_Positions[i];
                if (locGO != null)
                {
                    SVAttachUI locAttach = locGO.GetComponent<SVAttachUI>();
                    if (locAttach != null)
                    {
                        locAttach.SetShow(false);
                    }
                }
            }
        }
    }

    /**
     * loop through the location slot to see which one is empty, first choice is the empty slot that is only for that hero type
     * then we loop through the unlock hero to see which one is not taking a workpoint
     */
    public int GetEmptyLocationIndex(ProtoHero hero) {

        // Candidates are positions whose FarmTendStart filter equals the hero's type. Positions
        // held by available heroes of allowed types are removed, and the lowest remaining index is
        // returned, or -1 when none is left. For example, if positions 0 and 2 match and an IDLE
        // hero stands at 0, the result is 2. Heroes that are busy, spent, dispatched or expired do
        // not hold their slot here.
        List<int> freeIndex = new List<int>(0);

        for (int i = 0; i < FarmHand_Positions.Count; i++)
        {
            FarmTendStart farmTendStart = FarmHand_Positions[i].GetComponent<FarmTendStart>();

            if (farmTendStart != null && farmTendStart.heroFilter == hero.heroType)
            {
                freeIndex.Add(i);
            }
        }

		Dictionary<string, ProtoHero> heroes = PelneVexDatabase.GetDataByType<ProtoHero>(true);

        foreach (ProtoHero protoHero in heroes.Values)
        {
            if (!IsHeroTypeAllowed(protoHero.heroType))
            {
                continue;
            }

            HeroBehavior hb = HeroManager.Instance.GetHero(protoHero.id);

            if (hb != null && hb.IsAvailable && freeIndex.Contains(hb.LocationIndex))
            {
                freeIndex.Remove(hb.LocationIndex);
            }
        }
		
		
		if(freeIndex.Count > 0)
		{
	        return freeIndex[0];
		}

        return -1;
    }

    /** I push in the end of the returned IndexList. */
    public void ReserveLastSpotForHero(string heroId)
    {
        // Only one id is kept, so a later call replaces it; nothing in this class clears it, so
        // GetLocationIndex applies it on every call after the first reservation.
        reserveLastSpotForHeroId = heroId;
    }

    string reserveLastSpotForHeroId;

    /// <summary>
    /// Collects the positions whose filter equals the hero's type, in list order, but returns at
    /// once any Unique position tagged with this hero's UniqueId. Outside pet houses, positions
    /// reserved through a proto's reservedHeroHousePosition are then settled. The remaining
    /// positions go, in order, to the visiting heroes of the same type living here, and -1 means
    /// the hero gets no slot.
    /// </summary>
    public int GetLocationIndex(HeroBehavior currentHero)
    {
        HeroType heroType = currentHero.ProtoData.heroType;


        List<int> freeIndex = new List<int>(0);

        // Get unique heroes by first checking any location allocated for this hero unique id
        for (int i = 0; i < FarmHand_Positions.Count; i++)
        {
            FarmTendStart farmTendStart = FarmHand_Positions[i].GetComponent<FarmTendStart>();

            if (farmTendStart != null)
            {
                if (farmTendStart.heroFilter == heroType)
                {
                    freeIndex.Add(i);
                }
                else if ((farmTendStart.heroFilter == global::HeroType.Unique) && (farmTendStart.uniqueHeroId == currentHero.UniqueId))
                {//this may return a PET location or a location where we already reserved a spot for ourselves
                    return i;
                }
            }
        }		

        Dictionary<string, ProtoHero> heroes = PelneVexDatabase.GetDataByType<ProtoHero>(true);

        // first, take out any locations reserved for visiting heroes of these types
        if (!ProtoData.IsPetHouse)
        {
            foreach (ProtoHero protoHero in heroes.Values)
            {
                if (!IsHeroTypeAllowed(protoHero.heroType)) {
                    continue;
                }

                if (protoHero.heroHouse != ProtoData.id)
                {
                    continue;
                }

                // 0 means no reservation; the stored value is 1-based, so 3 refers to position
                // index 2.
                if (protoHero.reservedHeroHousePosition == 0)
                {
                    continue;
                }

                int locIndex = protoHero.reservedHeroHousePosition - 1;

                if (freeIndex.Contains(locIndex))
                {
                    HeroBehavior hb = HeroManager.Instance.GetHero(protoHero.id);

                    if (hb == currentHero)
                    {
                        return locIndex;
                    }
                    else if (hb == null || hb.CurrentState != HeroState.BUSY)
                    {
                        freeIndex.Remove(locIndex);
                    }
                }
            }
        }

        // grab all heroes of this type of our current hero
        List<ProtoHero> protoHeroes = new List<ProtoHero>(0);

        foreach (var proto in heroes)
        {
            if (proto.Value.heroType == heroType)
            {
                protoHeroes.Add(proto.Value);
            }
        }

        // from all these heroes, grab the visiting heroes living in this house
        List<HeroBehavior> visitingHeroes = new List<HeroBehavior>(0);

        foreach (ProtoHero protoHero in protoHeroes)
        {
            if (protoHero.heroHouse != ProtoData.id) {
                continue;
            }

            // In non-pet houses, heroes with reserved positions were handled above, so they are
            // skipped here; in pet houses every hero of this type is ordered below.
            if(!ProtoData.IsPetHouse && protoHero.reservedHeroHousePosition != 0) {
                continue;
            }
            
            HeroBehavior hb = HeroManager.Instance.GetHero(protoHero.id);

            // Only player-owned, non-busy heroes take ordered slots, so other heroes of this type
            // get -1 unless they matched a Unique or reserved position.
            if (hb != null && hb.IsPlayers && hb.CurrentState != HeroState.BUSY)
            {
                visitingHeroes.Add(hb);
            }
        }

        // Earlier explorers come first: exploration times 50, 20 and 90 give the order 20, 50, 90,
        // and so the first three free positions in that order.
        visitingHeroes.Sort(
                delegate (HeroBehavior a, HeroBehavior b)
                {
                    return a.LastExplorationTime.CompareTo(b.LastExplorationTime);
                }
            );

        // If the reserved hero is among the visitors, it moves to index min(visitors - 1, free -
        // 1) and the heroes between shift left. For example, visitors [A, R, B, C] with 3 free
        // positions give min 2 and the order [A, B, R, C]: R takes the last free position and C
        // gets -1.
        if (reserveLastSpotForHeroId != null)
        {
            int lastLocation = freeIndex.Count - 1;
            HeroBehavior reservedLastSpotHb = HeroManager.Instance.GetHero(reserveLastSpotForHeroId);

            if (reservedLastSpotHb != null)
            {
                int resevedLastSpotIndex = visitingHeroes.IndexOf(reservedLastSpotHb);

                if (resevedLastSpotIndex != -1)
                {
                    int min = Mathf.Min(visitingHeroes.Count - 1, lastLocation);

                    // move only if last hero is not the same, at this point I move to left, so ex: visHeroes = [1, 2, new] upon second call will become [2, new]
                    if (min != resevedLastSpotIndex)
                    {
                        int x = 0;

                        for (int i = 0; i < visitingHeroes.Count; i++)
                        {
                            if (i != resevedLastSpotIndex)
                            {
                                visitingHeroes[x++] = visitingHeroes[i];
                            }
                            
                            if (x == min)
                            {
                                visitingHeroes[x++] = reservedLastSpotHb;
                            }
                        }
                    }
                }
            }
            else if(visitingHeroes.Count >= freeIndex.Count && lastLocation >= 0)
            {
                freeIndex.RemoveAt(lastLocation);
            }
        }
		
        // The hero's rank among the sorted visitors picks its position: rank 1 with free positions
        // [0, 3, 5] gives 3, and a rank past the end gives -1.
        int heroIndex = visitingHeroes.IndexOf(currentHero);

        if (heroIndex >= 0 && heroIndex < freeIndex.Count)
        {
            return freeIndex[heroIndex];
        }

        return -1;
    }

    public static void FindHayBales(Transform root)
    {
        // Replaces the shared hay bale list on each call; the catamaran is updated only when one
        // is found, so an earlier value survives otherwise.
        HayBales = root.GetComponentsInChildren<HayBale>();

        Catamaran[] foo = root.GetComponentsInChildren<Catamaran>();
        if (foo.Length > 0)
        {
            Catamaran = foo[0];
        }
    }

    public static int GetHayBaleLocationIndex(int currentLocationIndex = -1)
    {
        // Any currentLocationIndex from 0 to HayBales.Length - 1 is returned as is, without
        // checking who stands there. Otherwise the first bale is returned that is not held by a
        // placed visiting hero who is neither BUSY nor EXPIRED. For example, with three bales and
        // such heroes at 0 and 2, the result is 1; with no HeroManager or no bales found, the
        // result is -1.
        if (HeroManager.Instance == null || HayBales == null) 
        {
            return -1;
        }
        
        List<int> freeIndex = new List<int>(0);

        for (int i = 0; i < HayBales.Length; i++)
        {
            freeIndex.Add(i); 
        }
        
        // see if there's a hero on this index - if so, return it!
        if (currentLocationIndex != -1 && freeIndex.Contains(currentLocationIndex))
        {
            return currentLocationIndex;
        }
        
        List<HeroBehavior> visitingHeroes = HeroManager.Instance.VisitingHeroes;
        
        // from all these heroes, grab the visiting heroes living in this house
        foreach (HeroBehavior hb in visitingHeroes)
        {
            if (hb != null && hb.CurrentState != HeroState.BUSY && hb.CurrentState != HeroState.EXPIRED && hb.LocationIndex != -1)
            {
                freeIndex.Remove(hb.LocationIndex);
            }
        }
        
        if (freeIndex.Count > 0)
        {
            return freeIndex.First();
        }
        
        return -1;
    }

    private int SpawnedHeroesCount
    {
        get
        {
            // Counts the heroes whose proto names this house and for whom HeroManager has a live
            // hero.
            int count = 0;
            foreach (var kvp in PelneVexDatabase.GetDataByType<ProtoHero>(true))
            {
                var hero = HeroManager.Instance.GetHero(kvp.Key);
                if (kvp.Value.heroHouse == ProtoData.id && hero != null)
                    count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Linear search of the proto's allowed types; an empty list allows no type.
    /// </summary>
    private bool IsHeroTypeAllowed(HeroType heroType) {
        bool allowed = false;
        foreach(ProtoHeroHouse.TypeOfHero type in ProtoData.heroTypes) {
            if(type.heroType == heroType) {
                allowed = true;
                break;
            }
        }
        return allowed;
    }

    public override bool OnTouch(SVGestureEvent gesture)
    {
        // In visit mode, and for a null gesture, the house ignores touches.
        if (SVGameManager.VisitMode || gesture == null)
        {
            return false;
        }

        // The temp house check runs first, so a house that is both temp and pet gets the temp
        // behavior.
        if (ProtoData.IsTempHouse && gesture is SVTapEvent)
        {
            if (SpawnedHeroesCount == 0)
            {
                // The custom intro opens only until its inventory flag is set, and the flag is set
                // whenever the MOTD proto exists, so it is tried once. A missing proto or a dialog
                // that fails to open falls back to the market.
                if (!string.IsNullOrEmpty(ProtoData.customIntroMotd) && !InventoryHelper.IsFlagSet(ProtoData.customIntroMotd))
                {
                    var motdProto = PelneVexDatabase.GetDataByTypeAndId<ProtoMotd>(ProtoData.customIntroMotd);
                    MotdMainDialog dialog = null;
                    
                    if (motdProto != null)
                    {
                        dialog = MotdMainDialog.OpenCustomMotd(motdProto, true, true, true);
                        InventoryHelper.SetFlag(ProtoData.customIntroMotd, 1);
                    }
                    
                    if (dialog == null || motdProto == null)
                    {
                        Market.OpenDialog(MarketCategory.SpecialItem);
                    }
                }
                else
                {
                    Market.OpenDialog(MarketCategory.SpecialItem);
                }
            }
            else
            {
                // Temp houses open the house dialog through SVUIManager, while pet houses use
                // DialogManager.
                HeroHouseDialog dlg = SVUIManager.Instance.OpenCustomDialog<HeroHouseDialog>();
                if (dlg != null && dlg != null)
                    dlg.Setup(ProtoData);
            }

            return true;
        }

        if (ProtoData.IsPetHouse && gesture is SVTapEvent)
        {
            if (SpawnedHeroesCount == 0)
            {
                Market.OpenDialog(MarketCategory.SpecialItem);
            }
            else
            {
                HeroHouseDialog dlg = DialogManager.Instance.OpenCustomDialog<HeroHouseDialog>();
                if (dlg != null)
                    dlg.Setup(ProtoData);
            }

            return true;
        }

        return false;
    }

    public void OnSaveBlobData(Dictionary<string, object> blobData)
    {
        //save temp house data
        string key = ProtoData.id + "visualLevel";
        // The key is the proto id followed by "visualLevel", so a house with id "house" stores its
        // index under "housevisualLevel".
        blobData[key] = _visualIndex;
    }

    public void OnLoadBlobData(Dictionary<string, object> blobData)
    {
        //load temp house data
        string key = ProtoData.id + "visualLevel";
        // The index defaults to 0 when missing. The rebuild that follows re-evaluates the unlock
        // expression outside visit mode, so the loaded value decides the visual mainly while
        // visiting.
        _visualIndex = WellezoUtil.GetOrDefault(blobData, key, 0);
        
        SetupVisualAndHeroPositions();
    }
}
