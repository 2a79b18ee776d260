/*
 * Message-of-the-day panel that offers an early critter unlock for hard currency. Start records a
 * view and sets a 14-day countdown once, and Update recomputes the remaining seconds every frame.
 * When time runs out, the panel either opens the critter center or hides its timer. A purchase
 * goes through BuyFlow, then marks the paid unlock, grants feed, opens the reward dialog and saves
 * the user data.
 */
using Legacy.Wellezo.Dravalin;
using UnityEngine;
using Legacy.Wellezo.Dravalin.ZLocalization;

[ObserveChanges]
public class CrittersEUMOTD : ViewModelBase, IMotdData
{
    public long timeLeft;

    protected CritterCenter _critterCenter;

    public int cost
    {
        get {
            // The cost is read from settings on every access and cast to int.
            return (int)PelneVexDatabase.GetSetting("CrittersEUCost");
        }
    }

    public CritterCenter critterCenter
    {
        get { return _critterCenter; }
        protected set { _critterCenter = value; }
    }

    public ProtoMotd MotdData
    { get; set; }
    
    public MotdMainDialog MotdMainDialog
    { get; set; }

    public void OnCloseClick()
    {
        StatManager.Instance.TrackCount("hud_clicks", "dialog", "motd_critters_intro", "close", 1);

        if (MotdMainDialog != null)
        {
            SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
        }
        else
        {
            SVUIManager.Instance.CloseDialog(gameObject);
        }
    }

    //-----------//TIMER//-------------
    void Start()
    {
        StatManager.Instance.TrackCount("hud_clicks", "dialog", "motd_critters_intro", "view", 1);

        // The server end time is fetched only while online and while it is still zero, and it is
        // set when the response callback runs. Fourteen days is 1,209,600 seconds.
        if(NetStatus.IsOnline() && CritterCenter.Instance.EUTIMER_SERVER_END_TIMESTAMP == 0)
        {
            ServerTime.GetTimestamp(delegate(ServerTimeGetTimestampResponse response)
            {
                CritterCenter.Instance.EUTIMER_SERVER_END_TIMESTAMP = response.timestamp + 14 * 24 * 60 * 60; // 14 days from now.
            });
        }

        // The local timers are set only once, with zero meaning unset. They are then saved so the
        // countdown carries over between sessions.
        if (CritterCenter.Instance.EUTIMER_BEGAN_TIMESTAMP == 0)// set timers
        {
            CritterCenter.Instance.EUTIMER_BEGAN_TIMESTAMP = SVTime.CurrentUnix();
            CritterCenter.Instance.EUTIMER_END_TIMESTAMP = SVTime.CurrentUnix() + 14 * 24 * 60 * 60; // 14 days from now.
            SVGameManager.RequestSaveUserBlob();
        }

        // Calling Update here computes timeLeft before Initialize, so the first binding already
        // sees a value.
        Update();
        Initialize( null, null );
    }

    void OnDestroy()
    {
        // Closing through the button also records a "close" in OnCloseClick, so that path counts
        // two closes.
        if (StatManager.Instance != null)
            StatManager.Instance.TrackCount("hud_clicks", "dialog", "motd_critters_intro", "close", 1);
        base.OnDestroy();
    }

    void Update()
    {
        // This goes negative once the local end time has passed.
        timeLeft = (long)SVTime.SecondsUntil(CritterCenter.Instance.EUTIMER_END_TIMESTAMP);

        if (timeLeft < 0)
        {
            // When the timer is up, every dialog is replaced by the critter center. Otherwise
            // showTimer is raised again on every frame while the time stays negative.
            if(CritterCenter.Instance.timeUp)
            {
                
                SVUIManager.Instance.CloseAllDialogs();
                SVUIManager.Instance.OpenCustomDialog<CritterCenterDialog>();
            }
            else
            {
                NotifyPropertyChanged("showTimer");   
            }
            
        }
    }
    
    //---------//BUY//--------------
    public void onPurchaseClicked()
    {
        StatManager.Instance.TrackCount("hud_clicks", "dialog", "motd_critters_intro", "click", 1);
        // performPurchase is handed to BuyFlow as the action for this purchase, priced in the hard
        // cost currency from settings.
        InventoryHelper.BuyFlow( ( string ) PelneVexDatabase.GetSetting( "HardCostCurrency" ), cost, InventoryHelper.Currency,
            performPurchase, "Critters.EarlyUnlock", "Critters.EarlyUnlock" );
    }


    private void performPurchase()
    {
        StatManager.Instance.TrackEconomy(cost, (string)PelneVexDatabase.GetSetting("HardCostCurrency"), "outflow", "buythrough_resources", "critters", "wildlife_center");
        StatManager.Instance.TrackCount("game_actions", "wildlife_center", "unlock", "paid", 1);
        StatManager.Instance.TrackMilestone("Critters_Unlocked", "1");

        // The unlock flag is set before the dialogs swap. The save is requested only after both
        // feed items are added.
        CritterCenter.Instance.paidUnlock = true;
        SVUIManager.Instance.CloseAllDialogs();
        SVUIManager.Instance.OpenCustomDialog<CritterEURewardDialog>();

        var inv = SVPlayer.Instance.GetInventory("currency");

        inv.Add("Critter_Habitat_Feed_Silver", 2, "Critters_EU_Purchase");
        inv.Add("Critter_Habitat_Feed_Gold", 1, "Critters_EU_Purchase");

        SVGameManager.RequestSaveUserBlob();
    }

    /// <summary>
    /// Observed once a second, so bindings refresh the countdown at that rate rather than every
    /// frame.
    /// </summary>
    [Observe(ObserveFrequency.Second)]
    public float timeLeftUntilUnlock{get { return timeLeft; }}
    
    /// <summary>
    /// The timer hides only when the time is negative; at exactly zero it is still shown.
    /// </summary>
    public bool showTimer{get { if(timeLeft < 0) { return false; } else { return true; }}}

    public int costForPurchase
    {
        get {
            return cost;
        }
    }
}
