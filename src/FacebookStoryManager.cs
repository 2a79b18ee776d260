/*
 * Turns game events into Facebook story posts, capped by a daily post count that is saved in the
 * user blob. Start subscribes handlers to static game events, and OnDestroy removes the same set.
 * Each handler builds an object path with GetObjectPath plus a category prefix and passes it to
 * PostStory. PostStory drops any path that has no ProtoFacebookObject entry. Otherwise, when
 * PostAllowed agrees, it counts the post, requests a blob save and sends a cogs URL through
 * WellezoMiSocial. RestoreFromBlobData reloads the counter and resets it when the saved day
 * differs from today.
 */
using UnityEngine;
using Legacy.Wellezo.Dravalin;
using System;
using System.Collections.Generic;
using System.Linq;

public class FacebookStoryManager : MonoBehaviour, IUserBlobCallbacks2 {
    /// <summary>
    /// Set by the constructor and cleared in OnDestroy, so it is null once the component has been
    /// destroyed.
    /// </summary>
    private static FacebookStoryManager _instance;
		
    public FacebookStoryManager()
    {
        // The exact-type check keeps an instance of a subclass from becoming the shared instance.
        if (this.GetType() == typeof(FacebookStoryManager))
        {
            _instance = this;
        }
    }

    private string FacebookAppId { get { return WellezoConstants.FacebookAppId; } }

    /// <summary>
    /// Default values that PostStory uses when SVZRuntime has no override for these keys.
    /// </summary>
    private string FacebookCogsUrl = "http://cogs.example/mobile/mobile_cogs.php";
	  private string FacebookAppNamespace = "YOUR_APP_NAMESPACE";

    /// <summary>
    /// Unix time at which the current day's count began; 0 means nothing was saved, and
    /// RestoreFromBlobData treats that as a new day.
    /// </summary>
    private long _lastSessionStartTime = 0;
    /// <summary>
    /// Raised once for each post that PostAllowed lets through, and compared against the
    /// COGSDailyLimit setting.
    /// </summary>
    private int _postCountToday = 0;
	
    public static FacebookStoryManager Instance {
		get {
			return _instance;
		}
	}

    public void Awake()
    {
        // Registers for user blob save and restore through the IUserBlobCallbacks2 methods below;
        // the game events are not hooked until Start.
        SVGameManager.Instance.RegisterComponentForUserBlob(this);
    }

    private void Start()
    {
        // Hook up callbacks for these events
        SVGameNotifications.UnlockHero += UnlockHeroCallback;
        TormeVexNotifications.AchievementCompleted += AchievementCompletedCallback;
        SVGameNotifications.TradingBuyItem += TradingBuyCallback;
        SVGameNotifications.TradingSellItem += TradingSellCallback;
        SVGameNotifications.TradingCollectSale += TradingCollectSaleCallback;
        SVGameNotifications.DragonMerchantComplete += DragonMerchantCompleteCallback;
        MillStage.Collect += MillCollectHandler;
        SVGameNotifications.MarketBuyComplete += MarketBuyCompleteHandler;
        SVGameNotifications.AdventureEvent += AdventureEventCallback;
        RuinBehavior.AdventureAwardCollected += AdventureAwardCollectedCallback;
        TreasureChestController.OnRewardsApplied += TreasureChestRewardsCallback;
        AllianceManager.AllianceJoin += AllianceJoinCallback;
        AllianceManager.AllianceRequestHero += AllianceRequestHeroCallback;
        AllianceManager.AllianceLendHero += AllianceLendHeroCallback;
    }

    /// <summary>
    /// This list must mirror Start, because a handler left off here would stay attached to a static
    /// event after this object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        // Unhook callbacks
        SVGameNotifications.UnlockHero -= UnlockHeroCallback;
        TormeVexNotifications.AchievementCompleted -= AchievementCompletedCallback;
        SVGameNotifications.TradingBuyItem -= TradingBuyCallback;
        SVGameNotifications.TradingSellItem -= TradingSellCallback;
        SVGameNotifications.TradingCollectSale -= TradingCollectSaleCallback;
        SVGameNotifications.DragonMerchantComplete -= DragonMerchantCompleteCallback;
        MillStage.Collect -= MillCollectHandler;
        SVGameNotifications.MarketBuyComplete -= MarketBuyCompleteHandler;
        SVGameNotifications.AdventureEvent -= AdventureEventCallback;
        RuinBehavior.AdventureAwardCollected -= AdventureAwardCollectedCallback;
        TreasureChestController.OnRewardsApplied -= TreasureChestRewardsCallback;
        AllianceManager.AllianceJoin -= AllianceJoinCallback;
        AllianceManager.AllianceRequestHero -= AllianceRequestHeroCallback;
        AllianceManager.AllianceLendHero -= AllianceLendHeroCallback;

        _instance = null;
    }
    
    // Methods to post each type of action to facebook
    private string GetObjectPath(string id, string action, string poi = null)
    {
        // Example: GetObjectPath("rose", "buy") gives "buy_rose", and with poi "farm" it gives
        // "buy_rose_at_farm". Callers add a prefix such as "TradingBuy_", and the full path
        // doubles as the database id that PostStory looks up.
        string objectPath = action + "_" + id; ;
		
        if (poi != null)
        {
            objectPath += "_at_" + poi;
        }

        return objectPath;
    }

    private void UnlockHeroCallback(ProtoHero hero, int total)
    {
        // For a hero with id "h1" this gives "FarmHand_unlock_h1".
        string objectPath = "FarmHand_" + GetObjectPath(hero.id, "unlock");
        PostStory(objectPath);
    }

    private void AchievementCompletedCallback(string id)
    {
        string objectPath = "Achievement_" + GetObjectPath(id, "complete");
        PostStory(objectPath);
    }

    private void PrizeWheelRewardCallback(string itemId, int amount)
    {
        string objectPath = "PrizeWheel_" + GetObjectPath(itemId, "win");
        PostStory(objectPath);
    }

    private void TradingBuyCallback(string tab, string itemId, bool allianceOnly)
    {
        // A null item id returns early, so no "TradingBuy_buy_" path is ever looked up.
        if (itemId == null) {
            return;
        }

		string objectPath = "TradingBuy_" + GetObjectPath(itemId, "buy");
        PostStory(objectPath);
	}

	private void TradingSellCallback(string itemId, int amount, bool allianceOnly) 
    {
        if (itemId == null) {
            return;
        }

		// this is because the object sells for the max duration that it can sell for... so we want to make it indefinite so it will 
		// stay in news feed until bought

		string objectPath = "TradingSell_" + GetObjectPath(itemId, "sell");
        Dictionary<string, string> optionalArgs = new Dictionary<string, string>();
        // Sent along to the post request as an extra argument; the other handlers pass none.
        optionalArgs.Add("expires_in", "999999");
        PostStory(objectPath, optionalArgs);
	}

    private void TradingCollectSaleCallback(string itemId, int amount, bool allianceOnly) 
    {
        if (itemId == null) {
            return;
        }

		// Collecting a sale builds the same "TradingSell_sell_<id>" path that listing the item
		// does.
		string objectPath = "TradingSell_" + GetObjectPath(itemId, "sell");
        PostStory(objectPath);
	}

	private void DragonMerchantCompleteCallback(string bonusPearl, int bonusXP, string merchantId)
	{
        // The path comes from bonusPearl, not merchantId, so different merchants with the same
        // bonus share one story.
        string objectPath = "Merchant_" + GetObjectPath(bonusPearl, "complete");
        PostStory(objectPath);
    }

	// whenever any item is collected from the mill
	void MillCollectHandler(string itemId, Dictionary<string, int> lootItems)
	{
		string objectPath = "Mill_" + GetObjectPath(itemId, "tend");
        PostStory(objectPath);
	}

    // Prized Animals
    private void MarketBuyCompleteHandler(string itemId, IProtoMarketItem buyableItem, string category, bool isGranted, bool wasStored)
    {
        // Only market items that also exist as a ProtoRuin of type PrizedAnimal lead to a post;
        // everything else returns here or falls through.
        ProtoRuin ruin = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(itemId);
        if (ruin == null)
        {
            return;
        }

        if (ruin.ruinType == RuinType.PrizedAnimal)
        {
            string objectPath = "PrizedAnimal_" + GetObjectPath(itemId, "buy");
            PostStory(objectPath);
        }
    }

    private void AdventureEventCallback(string adventureId, string eventId, List<string> heroes, Dictionary<string, int> rewards, string soundID)
    {
        // Every event id other than "completed" is ignored.
        if (eventId == "completed")
        {
            ProtoRuin ruin = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId);
            if (ruin != null && ruin.ruinType == RuinType.PrizedAnimal)
            {
                string objectPath = "PrizedAnimal_" + GetObjectPath(adventureId, "tend");
                PostStory(objectPath);
            }
        }
    }

    private void AdventureAwardCollectedCallback(string adventureId, Dictionary<string, int> items, int heroCount)
    {
        ProtoRuin ruin = PelneVexDatabase.GetDataByTypeAndId<ProtoRuin>(adventureId);
        if (ruin != null && ruin.ruinType == RuinType.PrizedAnimal)
        {
            // Takes whichever key the dictionary enumerates first. With an empty dictionary the
            // name stays empty, giving paths like "FarmScene_catch__at_<adventureId>".
            string itemName = String.Empty;
            foreach (KeyValuePair<string, int> kv in items)
            {
                itemName = kv.Key;
                break;
            }

            // Two separate stories are posted, and each is checked against the daily limit on its
            // own, so the second can be refused after the first uses the last slot.
            string objectPath = "FarmScene_" + GetObjectPath(itemName, "catch", adventureId);
            PostStory(objectPath);
            objectPath = "FarmScene_" + GetObjectPath(itemName, "discover", adventureId);
            PostStory(objectPath);
        }
    }

    private void TreasureChestRewardsCallback(Dictionary<string, int> rewardMap, string mapChunkName)
    {
        // These paths are fixed and ignore every event argument.
        string objectPath = "Misc_" + GetObjectPath("familychest", "unlock");
        PostStory(objectPath);
    }

	private void AllianceJoinCallback(string allianceId, bool isOwner)
    {
        string objectPath = "Misc_" + GetObjectPath("farmclub", "join");
        PostStory(objectPath);
    }

    private void AllianceRequestHeroCallback()
    {
        string objectPath = "Misc_" + GetObjectPath("farmclub", "request");
        PostStory(objectPath);
    }

    private void AllianceLendHeroCallback(string lendToPlayerId)
    {
        string objectPath = "Misc_" + GetObjectPath("farmclub", "gift");
        PostStory(objectPath);
    }

    // User Blob Interface
    public BlobSaveDictionary GetBlobDataToSave()
    {
        // The keys "last" and "count" must match the ones RestoreFromBlobData reads.
        BlobSaveDictionary data = new BlobSaveDictionary()
        {
            {"last", _lastSessionStartTime},
            {"count", _postCountToday}
        };

        return data;
    }

    public void RestoreFromBlobData(Dictionary<string, object> dataTable)
    {
        // Missing keys fall back to 0, which the check below treats as a new day.
        _lastSessionStartTime       = dataTable.GetOrDefault("last", (long)0);
        _postCountToday             = dataTable.GetOrDefault("count", 0);

        // reset the post count if we are on a new day
        if (_lastSessionStartTime == 0 || 
            SVDateTime.Now.Date != SVTime.ToLocalDateTime(_lastSessionStartTime).Date)
        {
            _lastSessionStartTime = SVTime.CurrentUnix();
            _postCountToday = 0;
        }
    }
    
    public void PostStory(string objectPath, Dictionary<string,string> optionalArgs = null)
	{
        // The lookup happens first, so a path with no entry neither counts toward the limit nor
        // triggers a save.
        ProtoFacebookObject fb = PelneVexDatabase.GetDataByTypeAndId<ProtoFacebookObject>(objectPath);
        if (fb == null) {
            return;
        }

        if (PostAllowed())
        {
            // The count rises and a save is requested before the post is sent, so a post whose
            // callback reports failure still counts toward the limit.
            _postCountToday++;
            SVGameManager.RequestSaveUserBlob();
            
            string appId = SVZRuntime.GetOrDefault("FacebookAppId", FacebookAppId);
            string cogsAppNamespace = SVZRuntime.GetOrDefault("FacebookAppNamespace", FacebookAppNamespace);
            string cogsUrl = SVZRuntime.GetOrDefault("FacebookCogsUrl", FacebookCogsUrl);
            
            // Example: object "Misc_join_farmclub" becomes
            // cogsUrl?object=Misc_join_farmclub&type=<namespace>:<objtype>&image=<image>&appid=<appId>.
            // The whole string, base URL included, is then encoded.
            string url = cogsUrl + "?object=" + objectPath + "&type=" + cogsAppNamespace + ":" + fb.objtype + "&image=" + fb.image + "&appid=" + appId;
            url = HTTP.URL.Encode(url);
            
            // The action path is "me/<namespace>:<action>", and only a successful result raises
            // StoryPosted.
            Legacy.Wellezo.Dravalin.WellezoMiSocial.PostStory("me/" + cogsAppNamespace + ":" + fb.action, fb.objtype, url, (bool success) =>
                                      {
                                          if (success == true)
                                          {
                                              TormeVexNotifications.RaiseStoryPosted(fb.action, fb.objtype, objectPath);
                                          }
                                      }, optionalArgs);
        }
	}
    
    public bool PostAllowed()
    {
        // The check happens before the increment, so with a limit of 3 the posts made at counts 0,
        // 1 and 2 go through and the fourth is refused.
        return SocialManager.IsFacebookAuthenticated && _postCountToday < (int)PelneVexDatabase.GetSetting("COGSDailyLimit");
    }
}
