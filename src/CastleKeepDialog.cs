/*
 * Runs the keep dialog, which lists farmhands, visiting knights and prized animals and shows how
 * many friends like the farmhouse. Setup, called after the dialog opens, lays out the tabs, builds
 * each card grid and sets the knights section from the alliance state. Start selects the default
 * tab, subscribes to roster updates and pushes the mini-HUD state, and OnDialogClosing pops that
 * state again. The knights section is rebuilt by roster notifications, by a knight card after it
 * clears an expired hero, and by Update once alliances and Facebook sign-in are both available
 * while isLocked is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.ZLocalization;
using UnityEngine;
public class CastleKeepDialog : MonoBehaviour
{
    /// <summary>
    /// Reads the integer variant of the achievements experiment on every access.
    /// AchievementsEnabled is true only for variants above 1, so variants 0 and 1 leave
    /// achievements off and variant 2 turns them on.
    /// </summary>
    public static int AchievementVariant
    {
        get
        {
            return EosManager.Instance.GetExperimentVariantAsInt("tt_achievements");
        }
    }
    public static bool AchievementsEnabled
    {
        get
        {
            return AchievementVariant > 1;
        }
    }
    
    /// <summary>
    /// The unlock level comes from a database setting and is cast to int on each read.
    /// </summary>
    public static int PowerPinsUnlockLevel
    {
        get
        {
            return (int)PelneVexDatabase.GetSetting("PowerPinUnlockLevel");
        }
    }
    
    public static bool PowerPinsEnabled
    {
        get
        {
            return false;
        }
    }
    
    /// <summary>
    /// PositionTabs and CastleKeepTap match these tabs by identity to hide or select them.
    /// PositionTabs always deactivates backPorchTab.
    /// </summary>
    public GameSettingsTab defaultTab;
    public GameSettingsTab achievementsTab;
    public GameSettingsTab farmhandsTab;
    public GameSettingsTab helpTab;
    public GameSettingsTab powerpinsTab;
    public GameSettingsTab backPorchTab;
    
    public CastleKeepCard heroCardPrefab;
    public UILabel LikesLabel;
    public UIGrid heroGrid;
    public GameObject heroScrollHitZone;
    public GameObject heroesLockedContainer;
    public GameObject socialLockedContainer;
    public GameObject iconGameObject;
    
    //For Knights
    public CastleKeepKnightCard knightCardPrefab;
    public UIGrid knightGrid;
    public GameObject knightScrollHitZone;
    public GameObject knightLockedPage;
    public SVLocLabel knightLockedLabel;
    public GameObject knightUnlockedPage;
    public UILabel knightUnlockedInfoLabel;
    public UILabel knightsTitleLabel;

    //For Social connectivity controller
    public GameObject GooglePlusConnect;
    public GameObject GameCenterConnect;
    public UISprite HelpingHandsIcon;

    public GameObject inAllianceGroup;
    public GameObject notInAllianceGroup;
    public GameObject notInAllianceLabelGroup;
    
    public float KeepInfoHeight = 700;
    /// <summary>
    /// Stays true while the knights section waits on alliances or Facebook sign-in. Update clears
    /// it the first time both hold, and UpdateKnights sets it again when the player has no
    /// alliance.
    /// </summary>
    private bool isLocked = true;
    /// <summary>
    /// Vertical distance in local units between consecutive visible tabs once PositionTabs has
    /// stacked them.
    /// </summary>
    public float TabSpace = 117;

    // For Prize Animals
    public CastleKeepAnimalCard prizedAnimalCardPrefab;
    public UIGrid animalGrid;
    public GameObject animalScrollHitZone;
    public GameObject scrollableLabelContainer;
    public UILabel noPrizeAnimals;
    
    /// <summary>
    /// Cached in Awake and used both to sort farmhands and to read the visiting knights.
    /// </summary>
    private HeroManager _heroManager;
    
    private void Awake()
    {
        // Hook up
        _heroManager = HeroManager.Instance;
    }
    
    private void Start()
    {
        if (defaultTab != null)
        {
            defaultTab.Select();
        }
        SVGameNotifications.HeroRosterUpdate += OnHeroRosterUpdate;

        // Scatters the HUD while the dialog is up; OnDialogClosing raises the matching reset.
        HUDTween.RaiseTween(HUDTweenType.disperse);

        // Drop the minihud position since the token stack shifts up
        MiniHudState miniHudState = MiniHudState.Instance;
        miniHudState.SetPosition(MiniHudState.MiniHudPosition.Left, false);
        // The state pushed here is popped in OnDialogClosing, so the push and the pop have to stay
        // paired.
        SVGameStateManager.Instance.PushGameState(miniHudState);
    }
    
    private void OnDialogClosing()
    {
        SVGameStateManager instance = SVGameStateManager.Instance;
        // When no state manager instance exists, both the pop and the HUD reset are skipped.
        if(instance != null)
        {
            instance.PopGameState(MiniHudState.Instance);
            
            HUDTween.RaiseReset(HUDTweenType.disperse);
        }
    }
    
    private void OnDestroy()
    {
        // Unsubscribes from the static roster event so a destroyed dialog is not called back.
        SVGameNotifications.HeroRosterUpdate -= OnHeroRosterUpdate;
    }
    
    // Update is called once per frame
    void Update ()
    {
        // Runs once per fill: isLocked flips to false so the alliance contents are rebuilt only
        // on the first frame both conditions hold.
        if(AllianceManager.IsUnlocked && SocialManager.IsFacebookAuthenticated && isLocked)
        {
            isLocked = false;
            knightUnlockedPage.SetActive(false);
            knightLockedPage.SetActive(false);
            socialLockedContainer.SetActive(false);
            ShowAllianceContents();
        }
        
    }

    /// <summary>
    /// Builds every section once. The info label is emptied before UpdateKnights so a locked or
    /// no-alliance knights view shows no old text; ShowAllianceContents can fill it again for
    /// players in an alliance.
    /// </summary>
    public void Setup()
    {
        PositionTabs();
        UpdateFarmHands();
        knightUnlockedInfoLabel.text = string.Empty;
        UpdateKnights();
        UpdatePrizedAnimals();
        UpdateFarmhouseLikes();
    }
    
    /// <summary>
    /// Hides unused tabs, then stacks the remaining ones downward from the highest tab's y in
    /// TabSpace steps, ordered by their current y. For example, tabs at y 100, 0 and -50 with
    /// TabSpace 117 land at 100, -17 and -134.
    /// </summary>
    private void PositionTabs(){
        bool ppEnabled = PowerPinsEnabled;
        // When achievements are off, the achievements tab is hidden.
        bool achievementsDisabled = !AchievementsEnabled;
        float offset = 0;

        // Inactive tabs are included so tabs hidden by an earlier call are found and can be shown
        // again.
        List<GameSettingsTab> curTabList = GetComponentsInChildren<GameSettingsTab>(true).ToList();
        GameSettingsTab topTab = null;
        List<GameSettingsTab> activeList = new List<GameSettingsTab>(0);

        // Remove disabled tabs and find first tab prefab location
        for (int i = 0; i < curTabList.Count; i++)
        {
            bool disableOverride = false;
            if(curTabList[i] == achievementsTab && achievementsDisabled){
                disableOverride = true;
            }
            if(curTabList[i] == powerpinsTab && !ppEnabled){
                disableOverride = true;
            }
            if(curTabList[i] == backPorchTab){
                disableOverride = true;
            }

            if(disableOverride){
                curTabList[i].gameObject.SetActive(false);
            } else {
                activeList.Add(curTabList[i]);
            }

            // topTab is chosen from every tab, including those just hidden, so a hidden top tab
            // still sets the starting y.
            if(topTab==null || topTab.transform.localPosition.y < curTabList[i].transform.localPosition.y){
                topTab = curTabList[i];
            }
        } // for tabs

        if(topTab != null){
            offset = topTab.transform.localPosition.y;
        }

        // Move tabs into predetermined position
        curTabList = activeList;
        while(curTabList.Count > 0){
            GameSettingsTab curTab = null;
            List<GameSettingsTab> nextTabs = new List<GameSettingsTab>(0);

            for (int i = 0; i < curTabList.Count; i++)
            {
                // Every remaining tab is reactivated on each pass, which also shows active-list
                // tabs that were inactive before this call.
                curTabList[i].gameObject.SetActive(true);
                // Check to see if we need to push more tabs for further reording
                if(curTab==null || curTab.transform.localPosition.y < curTabList[i].transform.localPosition.y){
                    // A tab displaced by a higher one goes back to nextTabs. Because the
                    // comparison is strict, of two tabs at equal y the one found first is placed
                    // first.
                    if(curTab!=null){
                        nextTabs.Add(curTab);
                    }
                    curTab = curTabList[i];
                } else {
                    nextTabs.Add(curTabList[i]);
                }
            }

            if(curTab != null){
                Vector3 pos = curTab.transform.localPosition;
                pos.y = offset;
                curTab.transform.localPosition = pos;
                offset -= TabSpace;
            }

            curTabList = nextTabs;
        }
    }

    /// <summary>
    /// Returns early when no SocialManager exists, which leaves the label as it was.
    /// </summary>
    private void UpdateFarmhouseLikes()
    {
        SocialManager socialManager = SocialManager.Instance;
        if (socialManager == null)
        {
            return;
        }

        int count = socialManager.NumFriendsWhoLikeMe;

        LikesLabel.gameObject.SetActive(true);
        // The count goes into the token and into the outer string, whose amount argument takes the
        // number and whose likes argument takes the token.
        Legacy.Wellezo.Dravalin.ZLocalization.ILocalizerToken likesToken = ZLoc.TK("Dialogs", "Farmhouse_likes_Like", string.Empty, count);

        LikesLabel.text = ZLoc.T2("Dialogs", "Farmhouse_likes", new object[] { "amount", count, "likes", likesToken });
    }
    
    #region Hero Code
    
    /// <summary>
    /// Shows every hero type except dialog heroes and knights, provided its visibility expression
    /// is empty or evaluates true. A failed evaluation counts as false and hides the hero.
    /// </summary>
    private void UpdateFarmHands()
    {
        // Find the heroes we want to show
        List<ProtoHero> heroesToShow = new List<ProtoHero>(0);
        foreach(ProtoHero heroType in PelneVexDatabase.GetDataByType<ProtoHero>(true).Values)
        {
            if(heroType.heroType != HeroType.DialogHero && // These heroes show up in special contexts
               heroType.heroType != HeroType.Knight && // These heroes show up with the knights
               (heroType.visibleExpression.IsNullOrEmpty() || heroType.visibleExpression.EvaluateOrDefault(false)))
            {
                heroesToShow.Add(heroType);
            }
        }
        
        // Sort the heroes
        heroesToShow.Sort(delegate(ProtoHero p1, ProtoHero p2) {
            // The order comes from HeroManager.CompareHero on the hero ids.
            return _heroManager.CompareHero(p1.id, p2.id);
        });
        
        // Hide the locked section
        heroesLockedContainer.SetActive(false);
        
        // Show the hero cards
        foreach(var hero in heroesToShow)
        {
            // Each card is a new grid child built from the prefab, and it is given this dialog's
            // GameObject.
            GameObject itemGameObject = NGUITools.AddChild(heroGrid.gameObject, heroCardPrefab.gameObject);
            CastleKeepCard itemCard = itemGameObject.GetComponent<CastleKeepCard>();
            itemCard.Setup(hero, gameObject);
        }
        
        // Reposition
        heroGrid.Reposition();
    }
    
    #endregion  
    #region Prized Animal Code
    /// <summary>
    /// A prized animal ruin is skipped only when it has a visibility expression that evaluates
    /// false. Unlike farmhands, a failed evaluation defaults to true and keeps the card. Without
    /// animalGrid nothing is built.
    /// </summary>
    private void UpdatePrizedAnimals ()
    {
        if(animalGrid != null)
        {
            // Clears the earlier cards so repeated calls do not stack duplicates.
            UIHelper.RemoveAllChildren(animalGrid.gameObject);
            
            // Get all ruins of type prize animal.
            var ruinProtos = PelneVexDatabase.GetDataByType<ProtoRuin>(true);
            foreach(KeyValuePair<string, ProtoRuin> ruinPair in ruinProtos)
            {
                if(ruinPair.Value.ruinType == RuinType.PrizedAnimal)
                {
                    if (!ruinPair.Value.visibleExpression.IsNullOrEmpty() && !ruinPair.Value.visibleExpression.EvaluateOrDefault(true))
                    {
                        continue;
                    }
                    
                    ShowPrizeAnimalCard(ruinPair.Value);
                }
            }
            // Reposition
            animalGrid.Reposition();
        }
    }
    
    private void ShowPrizeAnimalCard(ProtoRuin ruin)
    {
        GameObject itemGameObject = NGUITools.AddChild(animalGrid.gameObject, prizedAnimalCardPrefab.gameObject);
        CastleKeepAnimalCard itemCard = itemGameObject.GetComponent<CastleKeepAnimalCard>();
        itemCard.Setup(ruin, this);
    }
    
    /// <summary>
    /// Returns the lowest levelUnlock among prized animal ruins, or 10000 when there are none. For
    /// example, unlock levels 12 and 8 give 8.
    /// </summary>
    private int GetMinPrizeAnimalUnlockLevel()
    {
        int value = 10000;
        
        // Get all ruins of type prize animal.
        var ruinProtos = PelneVexDatabase.GetDataByType<ProtoRuin>(true);
        foreach(KeyValuePair<string, ProtoRuin> ruinPair in ruinProtos)
        {
            if(ruinPair.Value.ruinType == RuinType.PrizedAnimal)
            {
                value = Mathf.Min(ruinPair.Value.levelUnlock, value);
            }
        }
        return value;
    }
    #endregion  
    #region Knight Code
    
    /// <summary>
    /// Clears the knight grid first. It then shows the locked page when alliances are locked, the
    /// social prompt when they are unlocked but the player has no alliance, or the full contents
    /// when the player is in one.
    /// </summary>
    private void UpdateKnights()
    {
        UIHelper.RemoveAllChildren(knightGrid.gameObject);
        
        // Each branch returns, so the ShowAllianceContents call below is never reached; players in
        // an alliance are rebuilt in their branch, others from Update or by a card.
        if(!AllianceManager.IsUnlocked)
        {
            knightUnlockedPage.SetActive(false);
            knightLockedPage.SetActive(true);
            socialLockedContainer.SetActive(false);
            
            return;
        }
        else if( AllianceManager.IsUnlocked && AllianceManager.CurrentAlliance == null)
        {
            knightUnlockedPage.SetActive(false);
            knightLockedPage.SetActive(false);
            socialLockedContainer.SetActive(true);
            // Re-arms Update so the contents are built once Facebook sign-in also holds.
            isLocked = true;
            return;
        }
        else if(AllianceManager.IsUnlocked && AllianceManager.CurrentAlliance != null)
        {
            socialLockedContainer.SetActive(false);
            SetKnightsActive(true);
            isLocked = false;
            ShowAllianceContents();
            return;
        }
        
        ShowAllianceContents();

    }

    /// <summary>
    /// When CurrentAllianceZaldeLin is NotStarted, shows the embassy-locked text. Otherwise it adds
    /// one card per visiting hero and sets the info label from the free knight's state.
    /// </summary>
    public void ShowAllianceContents()
    {
        if(AllianceManager.CurrentAllianceZaldeLin == AllianceZaldeLin.NotStarted)
        {
            SetKnightsActive(false);
            knightLockedLabel.LocKey = "CastleKeep_Knights_EmbassyLocked";
            knightLockedLabel.Localize();
        }
        else
        {
            HeroBehavior freeKnight = null;
            
            // Find the expired heroes we want to show
            List<HeroBehavior> heroesToShow = new List<HeroBehavior>(0);
            // Counts expired heroes in roster order. With five expired heroes, the first three get
            // cards and the fourth and fifth are skipped; heroes in any other state always get a
            // card.
            int numExpiredHeroes = 0;
            List<HeroBehavior> visitingHeroes = _heroManager.VisitingHeroes;
            foreach(HeroBehavior visitingHero in visitingHeroes)
            {
                // The free knight is recorded before the expiry check, so it sets the info label
                // even when its card is skipped. If several heroes are flagged, the last one wins.
                if(visitingHero.IsFreeKnight)
                {
                    freeKnight = visitingHero;
                }
                
                if(visitingHero.CurrentState == HeroState.EXPIRED)
                {
                    numExpiredHeroes++;
                    // Only show the first 3 heroes, since our art assets only currently support 3 expired heroes on a single card
                    if(numExpiredHeroes > 3)
                    {
                        // skip this card
                        continue;
                    }
                }
                
                // Show the hero cards
                GameObject itemGameObject = NGUITools.AddChild(knightGrid.gameObject, knightCardPrefab.gameObject);
                CastleKeepKnightCard itemCard = itemGameObject.GetComponent<CastleKeepKnightCard>();
                itemCard.Setup(visitingHero, this, knightScrollHitZone);
            }

            // Based on the roster size rather than on the cards added, so skipped expired heroes
            // still count.
            bool knightExists = visitingHeroes != null && visitingHeroes.Count > 0;

            // show or hide icon game object
            if (iconGameObject != null)
            {
                iconGameObject.SetActive(!knightExists);
            }

            // show or hide knights title label
            if (knightsTitleLabel != null)
            {
                knightsTitleLabel.gameObject.SetActive(knightExists);
            }
            
            // Show the heroes accessed label
            knightUnlockedInfoLabel.text = string.Empty;
            
            // The label is checked in this order: exploring, then sad and spent, then sad but not
            // spent, otherwise the how-to text. With no free knight the label stays empty.
            if(freeKnight != null)
            {
                if(freeKnight.IsExploring)
                {
                    knightUnlockedInfoLabel.text = ZLoc.T("Dialogs", "CastleKeep_UsedFirstKnight");
                }
                else if(freeKnight.CurrentState == HeroState.SAD)
                {
                    if(freeKnight.IsSpent)
                    {
                        knightUnlockedInfoLabel.text = ZLoc.T("Dialogs", "CastleKeep_KnightCompletedExploration");;
                    }
                    else
                    {
                        knightUnlockedInfoLabel.text = ZLoc.T("Dialogs", "CastleKeep_KnightExpired");
                    }
                }
                else
                {
                    knightUnlockedInfoLabel.text = ZLoc.T("Dialogs", "CastleKeep_HowToUseKnights");
                }
            }
            
            // Reposition
            knightGrid.Reposition();
            SetKnightsActive(true);

            // Without an alliance the not-in-alliance group is shown, and its label only while at
            // most one hero is visiting.
            if (AllianceManager.CurrentAlliance == null)
            {
                inAllianceGroup.SetActive(false);
                notInAllianceGroup.SetActive(true);
                notInAllianceLabelGroup.SetActive(visitingHeroes.Count <= 1);
            }
            else
            {
                inAllianceGroup.SetActive(true);
                notInAllianceGroup.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Closes this dialog before opening the alliance manager.
    /// </summary>
    private void OnJoinAllianceClick()
    {
        SVUIManager.Instance.CloseDialog(gameObject);

        SVUIManager.Instance.OpenCustomDialog<AllianceV2ManagerDialog>();
    }

    /// <summary>
    /// Does nothing for players marked as cheaters. When the fast connectivity check fails it shows
    /// a toaster instead, and this dialog stays open.
    /// </summary>
    private void OnGoToAllianceChatClick()
    {
        if (PlayerPurchaseTracker.IsMarkedAsCheater())
        {
            return;
        }

        // Check Connectivity then open up chat panel
        if(!SocialManager.FastConnectivityCheck())
        {
            ToasterHelper.ShowMDSToaster(5, null);
            return;
        }

        if(AllianceManager.CurrentAlliance == null)
        {
            // Without an alliance, pans the camera to the beach club and opens the manager or
            // locked dialog only after the pan finishes.
            GameObject beachClub = AllianceManager.GetBeachClubGO();
            GameActionUtils.PanCameraUninterrupted(beachClub.transform.position, 50f, delegate()
            {
                AllianceManager.OpenManagerOrLockedDialog(false, null);
            }, false, false);
        }
        else
        {
            if (AllianceChatManager.AllConversationsAreValid())
            {
                CommunityDialog communityDialog = SVUIManager.Instance.OpenCustomDialog<CommunityDialog>();
                if(communityDialog != null)
                {
                    // Subscribes a one-shot handler so the farm club tab is selected once the
                    // community dialog starts.
                    CommunityDialog.OnCommunityDialogStarted += CoopChatTabSelect;
                }
            }
            else
            {
                AllianceManager.ShowErrorDialog("NOT_CONNECTED_TO_CHAT");
            }
        }
        // Reached on every path past the cheater and connectivity checks, so the dialog also
        // closes when the chat error dialog is shown.
        SVUIManager.Instance.CloseDialog(gameObject);
    }

    /// <summary>
    /// Removes itself from the static event after running, so it acts only for the dialog opened
    /// here.
    /// </summary>
    private void CoopChatTabSelect()
    {
        if(CommunityDialog.Instance!=null && CommunityDialog.Instance.FarmClubTab!=null)
        {
            CommunityDialog.Instance.FarmClubTab.Select();
        }
        CommunityDialog.OnCommunityDialogStarted -= CoopChatTabSelect;
    }


    /// <summary>
    /// Keeps the two knight pages exclusive, with exactly one of the unlocked and locked pages
    /// active.
    /// </summary>
    private void SetKnightsActive(bool isActive)
    {
        knightUnlockedPage.SetActive(isActive);
        knightLockedPage.SetActive(!isActive);
    }
    
    private void OnHeroRosterUpdate()
    {
        // The hero roster hasloaded. Update the display
        UpdateKnights();
    }
    
    #endregion
}
