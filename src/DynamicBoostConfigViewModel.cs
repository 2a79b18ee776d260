/*
 * Wraps one BoostConfig for UI binding. Initialize resolves the config's inventory item from the
 * proto database once, and the getters then expose display values from either the config or that
 * item. Every getter except GrowTimeDescription and Config falls back to null, zero, an empty
 * string or COMMON when its source field is unset, so views can bind before a config is set.
 * Subclasses read _boostConfig and _boostItem directly. Initialize must run before the getters
 * return real data.
 */
using Legacy.Wellezo.Dravalin.ZLocalization;
using System;

public class DynamicBoostConfigViewModel : ViewModelBase
{
    /// <summary>
    /// Set from models[0] in Initialize and stays null when a null model is passed.
    /// </summary>
    protected BoostConfig _boostConfig;
    /// <summary>
    /// The inventory item named by the config's item id, resolved only when a non-null config is
    /// given.
    /// </summary>
    protected ProtoInventoryItem _boostItem;

    public DynamicBoostConfigViewModel() { }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // An empty model list, or a non-null model of another type, returns with state unchanged
        // and base initialization skipped; a null model is accepted.
        if (models.Length < 1 || (!(models[0] is BoostConfig) && models[0] != null))
        {
            return;
        }
        _boostConfig = models[0] as BoostConfig;
        if (_boostConfig != null)
        {
            _boostItem = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_boostConfig.Data.item);

            // A config whose item is missing from the database is logged, and base initialization
            // is skipped, so the view model stays uninitialized.
            if (_boostItem == null)
            {
                string error = "SocialBoostSlotViewModel.Initialize boost=" + _boostConfig.Data.item
                    + " doesn't have item=" + (_boostConfig != null ? _boostConfig.Data.item : "null");

                SVDebugLog.SplunkLog(error);
                return;
            }
        }
        base.Initialize(parent, models);
    }

    public string Icon
    {
        get { return (_boostItem != null ? _boostItem.icon : null); }
    }

    public int Amount
    {
        // Reads the player's current count of this item from the currency inventory, not a value
        // stored in the config.
        get { return (_boostItem != null ? InventoryHelper.Currency.GetCount(_boostItem.id) : 0); }
    }

    public int Duration
    {
        get { return (_boostConfig != null ? _boostConfig.Data.duration : 0); }
    }

    public string TypeIcon
    {
        get { return (_boostConfig != null ? _boostConfig.Data.icon : null); }
    }

    public ProtoBoostConfig.Rarity Rarity
    {
        get { return (_boostConfig != null ? _boostConfig.Data.rarity : ProtoBoostConfig.Rarity.COMMON); }
    }

    public string ItemName
    {
        get { return (_boostItem != null ? _boostItem.GetItemName() : string.Empty); }
    }

    public string ItemAlertID
    {
        // Built from the config id, so id X gives New_X; this is the same id the activation view
        // removes from the alert manager on destroy.
        get { return (_boostItem != null ? "New_" + _boostConfig.Id : string.Empty); }
    }

    public ILocalizerToken ItemNameToken
    {
        get { return (_boostItem != null ? _boostItem.GetItemNameToken(1) : null); }
    }

    public string ItemDescription
    {
        get { return (_boostItem != null ? _boostItem.GetItemDescription() : string.Empty); }
    }

    public string GrowTimeDescription
    {
        get
        {
            // Looks up the boost's target to pick a wait time. A crop uses its own wait time. A
            // mill uses its last recipe if it auto-starts and its first recipe otherwise.
            ProtoData boostTarget = PelneVexDatabase.GetDataByID(_boostConfig.Data.target);
            // -1 marks a target that is neither a crop nor a mill, which selects the localized
            // various text below.
            int growthTime = -1;
            if (boostTarget is ProtoCrop)
            {
                growthTime = (boostTarget as ProtoCrop).waitTime;
            }
            else if (boostTarget is ProtoMill)
            {
                ProtoMill mill = (boostTarget as ProtoMill);
                if (MillStage.IsAutoStartMill(mill))
                {
                    ProtoMillRecipe maxRecipe = mill.recipeList[mill.recipeList.Length - 1];
                    growthTime = maxRecipe.waitTime;
                }
                else
                {
                    ProtoMillRecipe minRecipe = mill.recipeList[0];
                    growthTime = minRecipe.waitTime;
                }
            }
            string localizedTimeString = string.Empty;
            if (growthTime >= 0)
            {
                // The wait time is formatted with at most two time segments before it is placed
                // into the outer localized string.
                localizedTimeString = SVTime.SecondsAsFormattedString(Convert.ToInt32(growthTime), SVTime.TimeFormat.ONLY_TWO_TIME_SEGMENTS,
                    "dhms%");
            }
            else
            {
                localizedTimeString = ZLoc.T2("Dialogs", "SocialBoosts_GrowthTime_Various");
            }

            return (ZLoc.T2("Dialogs", "SocialBoosts_GrowthTime", "time", localizedTimeString));
        }
    }

    public BoostConfig Config
    {
        get { return _boostConfig; }
    }
}
