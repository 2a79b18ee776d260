/*
 * Holds the runtime state of one hero: where it is, who owns it, and when it started and expires,
 * with its static data read from the SVDataScript on the same object. CurrentState derives BUSY,
 * DISPATCHED, EXPIRED, SAD or IDLE from those fields on every read. Once a hero is expired and no
 * dialog is open, Update hides it and raises TempHeroExpired, and for temp heroes it also shows an
 * expiry dialog and destroys the hero. Placement and visibility go through a
 * FarmHandAnimController that is fetched or added on first use. GetBlobDataToSave and
 * RestoreFromBlobData round-trip the fields under short keys nested inside an "st" entry, and loot
 * table regeneration re-runs the rental timing in RefreshDynamicFields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HeroBehavior : MonoBehaviour {
    /// <summary>
    /// Starts at -1, with LocationId empty, meaning the hero has no location yet;
    /// RestoreFromBlobData does not restore this index.
    /// </summary>
    public int LocationIndex {get; private set;}
    public string LocationId {get; private set;}
    public int levelUnlock { get; set; }

    public long LastExplorationTime { get; set; } // last time we did an expedition with this founder
    public long LastExplorationIndex { get; set; } // last index we did an expedition with this founder
    public string PlayerId { get; set; }
    public string PlayerName { get; set; }
    public string PlayerPic { get; set; }
    public string UniqueId { get; set; }
    public bool IsPlayers { get; set; }
    public bool IsSpent { get; set; }
    public long ExpirationTime { get; set; }
    public long StartTime { get; set; }

    /// <summary>
    /// Any non-empty LocationId counts as exploring, and CurrentState reports that as BUSY ahead of
    /// every other state.
    /// </summary>
    public bool IsExploring { get { return !string.IsNullOrEmpty(LocationId); } }
    /// <summary>
    /// Only a knight whose PlayerId is exactly "0" is free; a null or empty PlayerId does not
    /// count.
    /// </summary>
    public bool IsFreeKnight { get { return ProtoData.heroType == HeroType.Knight && PlayerId == "0"; } }

    public string LocalizedName { get { return ProtoData.GetItemName(); } }

    /// <summary>
    /// Raised with the proto id whenever Update hides an expired hero, whether or not the hero is
    /// temp.
    /// </summary>
    public static event Action<string> TempHeroExpired;

    /// <summary>
    /// The null check lets the hero expire without error when nothing has subscribed.
    /// </summary>
    void RaiseTempHeroExpired(string id)
    {
        if (TempHeroExpired != null)
        {
            TempHeroExpired(id);
        }
    }

    private FarmHandAnimController _animationController = null;
    /// <summary>
    /// Looked up once and cached; if the object has no controller one is added, so callers get a
    /// controller even on objects built without one.
    /// </summary>
    FarmHandAnimController AnimationController
    {
        get
        {
            if (_animationController == null)
            {
                _animationController = gameObject.GetComponent<FarmHandAnimController>();

                if (_animationController == null)
                {
                    _animationController = gameObject.AddComponent<FarmHandAnimController>();
                }
            }

            return _animationController;
        }
    }

    public void SetIntroductionFlag(bool flag)
    {
        AnimationController.IntroductionFlag = flag;
    }

    private bool _renderFlag = true;

    SVDataScript _dataScript;
    /// <summary>
    /// Caches the component only once it has been found; while it is missing, each read searches
    /// again.
    /// </summary>
    public SVDataScript DataScript
    {
        get
        {
            if (_dataScript == null)
            {
                _dataScript = GetComponent<SVDataScript>();
            }

            return _dataScript;
        }
    }

    /// <summary>
    /// Requires an SVDataScript whose Data is a ProtoHero, because every state check, save and
    /// expiry step reads through this cast.
    /// </summary>
    public ProtoHero ProtoData
    {
        get { return (ProtoHero)DataScript.Data; }
    }

    /// <summary>
    /// The checks run in order, so an exploring hero is BUSY even past its expiry, and IsSpent
    /// matters only when no earlier case matched. For example, a player's non-temp hero with
    /// ExpirationTime 100 s ahead is DISPATCHED. Once that time passes it falls through to SAD or
    /// IDLE, because player-owned non-temp heroes never reach EXPIRED.
    /// </summary>
    public HeroState CurrentState
    {
        get
        {
            if (IsExploring)
            {
                return HeroState.BUSY;
            }

            if (IsPlayers && !ProtoData.isTemp && SVTime.SecondsUntil(ExpirationTime) > 0)
            {
                return HeroState.DISPATCHED;
            }
            if (IsPlayers && ProtoData.isTemp && SVTime.SecondsUntil(ExpirationTime) <= 0)
            {
                return HeroState.EXPIRED;
            }
            // Every non-player hero, temp or not, expires once its ExpirationTime is reached.
            if (!IsPlayers && SVTime.SecondsUntil(ExpirationTime) <= 0)
            {
                return HeroState.EXPIRED;
            }

            if (IsSpent)
            {
                return HeroState.SAD;
            }

            return HeroState.IDLE;
        }
    }

    public bool IsAvailable
    {
        // True only for IDLE heroes; BUSY, DISPATCHED, EXPIRED and SAD heroes are all unavailable.
        get { return !IsSpent && CurrentState == HeroState.IDLE; }
    }

    public bool RenderFlag
    {
        get { return _renderFlag; }
        // Only a real change reapplies the current location, which refreshes the controller;
        // assigning the same value does nothing.
        set
        {
            if (_renderFlag != value)
            {
                _renderFlag = value;

                SetLocation(LocationId, LocationIndex);
            }
        }
    }

    public float RenderSort
    {
        get;
        set;
    }

    public Vector3 RenderLoc
    {
        // Reads the position of the controller's character object, not this object's transform.
        get { return AnimationController.GetCharacter().transform.position; }
    }

    public void Reposition()
    {
        AnimationController.UpdateLocation();
    }

    void Awake()
    {
        // This subscribes to a static event, so it is paired with the unsubscribe in OnDestroy;
        // otherwise destroyed heroes would keep receiving loot table callbacks.
        LootTableManager.LootTablesGenerated += OnLootTablesGenerated;
    }

    public HeroBehavior()
    {
        // Defaults before any restore: no location (index -1, empty id), player-owned, not spent,
        // ExpirationTime 0, and StartTime at the current unix time.
        LocationIndex = -1;
        LocationId = string.Empty;
        UniqueId = string.Empty;
        IsPlayers = true;
        IsSpent = false;
        ExpirationTime = 0;
        StartTime = SVTime.CurrentUnix();
    }
    
    public void SetLocation(string locId, int locIndex)
    {
        // Passing an empty locId ends exploring; both fields are stored before the controller is
        // asked to update the location.
        LocationId = locId;
        LocationIndex = locIndex;
        AnimationController.UpdateLocation();
    }

    public void HideCharacter()
    {
        AnimationController.HideCharacter();
    }

    private HeroManager _heroManager;
    private HeroManager heroManager
    {
        get
        {
            // Caches HeroManager.Instance on first read; while it is null, each read asks again.
            if(_heroManager == null)
                _heroManager = HeroManager.Instance;
            return _heroManager;
        }
    }

    public void SetVisibility(bool visible)
    {
        AnimationController.SetVisibility(visible);
    }

    void OnDestroy()
    {
        LootTableManager.LootTablesGenerated -= OnLootTablesGenerated;
        // Only a controller that was fetched or added through AnimationController is destroyed
        // here.
        if (_animationController != null)
        {
            Destroy(_animationController);
            _animationController = null;
        }
    }

    void Update()
    {
        // Expiry handling waits until no dialog is open, so it never runs while the player is in a
        // dialog.
        if (CurrentState == HeroState.EXPIRED && !SVUIManager.Instance.AnyOpenDialogs())
        {
            // Force hide the hero.
            SetVisibility(false);
            // A deactivated object gets no more Update calls, so the event and the cleanup below
            // run once rather than every frame.
            gameObject.SetActive(false);

            RaiseTempHeroExpired(ProtoData.id);
            if (ProtoData.isTemp)
            {
                // When the hero's house exists, the camera pans to it first and the dialog and
                // destroy run in the pan's callback; otherwise they run at once.
                HeroHouse house = HeroManager.Instance.GetHouse(ProtoData.heroHouse);
                if (house != null)
                {
                    GameActionUtils.PanCameraUninterrupted(house.transform.position, 0f, delegate() {
                        PopPremiumMotdAndDestroyHero();
                    });
                }
                else
                {
                    PopPremiumMotdAndDestroyHero();
                }
            }
        }
    }

    /// <summary>
    /// A configured expiredDialogPath opens that dialog and passes the proto id to its
    /// ExpiredDialog. Otherwise a PremiumFHExpired MOTD opens, and the first card holding a
    /// TempFHCleanupMOTD gets the id. In both branches the hero is destroyed by UniqueId, even when
    /// no dialog opened.
    /// </summary>
    private void PopPremiumMotdAndDestroyHero()
    {
        if (!string.IsNullOrEmpty(ProtoData.expiredDialogPath))
        {
            GameObject dialog = SVUIManager.Instance.OpenDialogByName(ProtoData.expiredDialogPath); 
            if (dialog != null)
            {
                ExpiredDialog expiredDialog = dialog.GetComponent<ExpiredDialog>();
                if (expiredDialog != null)
                {
                    expiredDialog.Initialize(null, ProtoData.id);
                }
            }
        }
        else
        {
            // An empty id becomes null, so OpenCustomMotd gets null rather than an empty string.
            string expirationMotdId = string.IsNullOrEmpty(ProtoData.expirationMotdId) ? null : ProtoData.expirationMotdId;
            MotdMainDialog dialog = MotdMainDialog.OpenCustomMotd(MotdCardType.PremiumFHExpired, false, false, false, motdId: expirationMotdId);
            if (dialog != null && dialog.Cards != null)
            {
                foreach (var card in dialog.Cards)
                {
                    var comp = card.GetComponentInChildren<TempFHCleanupMOTD>();
                    if (comp != null)
                    {
                        comp.Setup(ProtoData.id);
                        break; //only setup one
                    }
                }
            }
        }
        heroManager.DestroyHero(UniqueId);
    }

    private void OnLootTablesGenerated()
    {
        RefreshDynamicFields();
    }

    /// <summary>
    /// This applies only to player-owned temp heroes. The constructor sets StartTime to the current
    /// time, so it is 0 only after a restore found no saved "st"; in that case it is derived back
    /// from expiry minus the rental duration.
    /// </summary>
    public void RefreshDynamicFields()
    {
        if (IsPlayers && ProtoData.isTemp)
        {
            if (StartTime == 0)
            {
                StartTime = ExpirationTime - ProtoData.limitedTimeDuration.EvaluateOrDefault(-1);
            }
            else
            {
                // For example, StartTime 1000 with a 3600 s duration gives 4600. A stored
                // ExpirationTime of 4000 moves up to 4600, while 5000 stays unless HeroManager
                // allows shortening in-progress rentals.
                long expectedExpiration = StartTime + ProtoData.limitedTimeDuration.EvaluateOrDefault(-1);
                if (expectedExpiration > ExpirationTime || HeroManager.ShouldAllowShortenedInProgressRentals)
                {
                    ExpirationTime = expectedExpiration;
                }
            }
        }
    }

    public BlobSaveDictionary GetBlobDataToSave()
    {
        // The fields are nested under an outer "st" key, and the inner "st" holds StartTime, so
        // the two keys share a name. LocationIndex and levelUnlock are not written.
        BlobSaveDictionary result = new BlobSaveDictionary();
        BlobSaveDictionary blob = new BlobSaveDictionary();
        result.Add("st", blob);
        blob.Add("loc", LocationId);
        blob.Add("uid", UniqueId);
        blob.Add("zid", PlayerId);
        blob.Add("pname", PlayerName);
        blob.Add("ppic", PlayerPic);
        blob.Add("isp", IsPlayers);
        blob.Add("exp", ExpirationTime);
        blob.Add("st", StartTime);
        blob.Add("spent", IsSpent);
        blob.Add("last", LastExplorationTime);
        blob.Add("lasti", LastExplorationIndex);
        blob.Add("pid", ProtoData.id);
        return result;
    }

    /// <summary>
    /// ProtoData must already resolve, because the knight and temp checks below read it; any
    /// missing key falls back to null, false or 0.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> ht)
    {
        Dictionary<string, object> blob = WellezoUtil.GetDictionary(ht, "st");
        LocationId = WellezoUtil.GetOrDefault(blob, "loc", (string)null);
        UniqueId = WellezoUtil.GetOrDefault(blob, "uid", (string)null);
        PlayerId = WellezoUtil.GetOrDefault(blob, "zid", (string)null);
        PlayerName = WellezoUtil.GetOrDefault(blob, "pname", (string)null);
        PlayerPic = WellezoUtil.GetOrDefault(blob, "ppic", (string)null);
        IsPlayers = WellezoUtil.GetOrDefault(blob, "isp", false);
        ExpirationTime = WellezoUtil.GetOrDefault(blob, "exp", (long)0);
        StartTime = WellezoUtil.GetOrDefault(blob, "st", (long)0);
        IsSpent = WellezoUtil.GetOrDefault(blob, "spent", false);
        LastExplorationTime = WellezoUtil.GetOrDefault(blob, "last", (long)0);
        LastExplorationIndex = WellezoUtil.GetOrDefault(blob, "lasti", (int)0);
        
        //Knights that are "players" are no longer visitable
        if (IsPlayers && ProtoData.heroType == HeroType.Knight)
        {
            IsPlayers = false;
        }

        // This hero is only temp if (A) it is from a rental (B) it is a rented knight (C) it is a free knight
        if (ProtoData.isTemp || !IsPlayers)
        {
            // A non-player hero's visit window is fixed at KnightVisitDurationSeconds. A missing
            // StartTime is derived from expiry; otherwise expiry is recomputed from StartTime, so
            // with an 86400 s duration a StartTime of 1000 gives an ExpirationTime of 87400,
            // whatever was saved.
            if (!IsPlayers)
            {
                if (StartTime == 0)
                {
                    StartTime = ExpirationTime - AllianceKnightsManager.KnightVisitDurationSeconds;
                }
                else
                {
                    ExpirationTime = StartTime + AllianceKnightsManager.KnightVisitDurationSeconds;
                }

            }

            // Expiry notifications are set up only for temp heroes and non-player heroes.
            heroManager.SetupExpiringNotif(this);
        }

        // Uses the state computed from the restored fields: dispatched heroes are deactivated and
        // every other hero is activated.
        gameObject.SetActive(!(CurrentState == HeroState.DISPATCHED));
    }
}
