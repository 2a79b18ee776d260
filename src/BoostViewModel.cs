using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using UnityEngine;

/// <summary>
/// This class is created by the view: boosttable.prefab
/// </summary>
public class BoostViewModel : ViewModelBase
{
	/// <summary>
	/// Initialize ignores any call that does not pass exactly this many arguments.
	/// </summary>
	private const int REQUIRED_ARGUMENT_COUNT = 1;			// Number of arguments sent by the View
	protected string _boostGroupId;							// Id of our Boost

	//----------------------- Initial States -----------------------//

    /// <summary>
    /// Called when the view model is created
    /// </summary>
    /// <param name="parent">the view model that created this view model</param>
    /// <param name="models">Params that were supplied by the dialog view this is binded too</param>
	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);
		// On a wrong argument count or a non-string first argument the group id stays null and no
		// boost events are subscribed.
		if (models.Length != REQUIRED_ARGUMENT_COUNT || !(models[0] is string))
			return;

		_boostGroupId = models[0] as string;

		// Both handlers are static events, so OnDestroy must remove them or the destroyed view
		// model stays reachable and keeps receiving calls.
		BoostManager.OnBoostActivated += OnBoostsChanged;
		BoostManager.OnBoostExpired += OnBoostsChanged;
	}

	void OnDestroy()
	{
		BoostManager.OnBoostActivated -= OnBoostsChanged;
		BoostManager.OnBoostExpired -= OnBoostsChanged;				
		base.OnDestroy();
	}
	
	/// <summary>
	/// Raises change notices only for the properties that depend on the active boost; the boost
	/// argument is not used.
	/// </summary>
	void OnBoostsChanged(Boost boost)
	{
		NotifyPropertyChanged("hasActiveBoost");
		NotifyPropertyChanged("getActiveBoost");
		NotifyPropertyChanged("getActiveBoostIcon");
	}

    /// <summary>
    /// Get all the boosts.
    /// </summary>
    /// <value>The get boosts.</value>
    public ProtoBoost[] getBoosts
    {
        get
        {
            // Arrays built from this (names, descriptions, icons) stay index-aligned with the
            // group's boosts.
            List<ProtoBoost> boosts = BoostManager.GetAllBoostsByGroup(_boostGroupId);
            if (boosts == null)
                return null;

            return boosts.ToArray();
        }
    }

    /// <summary>
    /// Determines whether this instance can show PN prompt.
    /// </summary>
    /// <returns><c>true</c> if this instance can show the PN prompt; otherwise, <c>false</c>.</returns>
    public bool canShowPNPrompt
    {
        get
        {
            if (PushNotificationManager.Instance == null)
                return false;

            // The prompt is offered only when registration was never attempted and push
            // notifications are not yet initialized.
            return ((!PushNotificationManager.Instance.registerPNAttempted && !PushNotificationManager.IsPNInitialized) ? true : false);
        }
    }

    /// <summary>
    /// Get an array of boost icons from inventory item protos.
    /// </summary>
    /// <value>The get boost icons.</value>
    public string[] getBoostIcons
    {
        get
        {
            ProtoBoost[] protoBoosts = getBoosts;
            if (protoBoosts == null || protoBoosts.Length <= 0)
                return null;

            return protoBoosts.Select(b => b.icon).ToArray();
        }
    }

    /// <summary>
    /// Get an array of names from inventory item protos.
    /// </summary>
    /// <value>The name of the get boost.</value>
    public string[] getBoostNames
    {
        get
        {
            ProtoBoost[] protoBoosts = getBoosts;
            if (protoBoosts == null || protoBoosts.Length <= 0)
                return null;

            // Slots for null boosts, boosts without a consumable, or items not found in the
            // database are left null, so the array keeps its positions.
            string[] names = new string[protoBoosts.Length];
            for (int i = 0; i < protoBoosts.Length; ++i)
            {
                ProtoBoost b = protoBoosts[i];
                if (b == null || string.IsNullOrEmpty(b.consumableItemId))
                    continue;

                ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(b.consumableItemId);
                if (item != null)
                {
                    names[i] = item.GetItemName();
                }
            }
            return names;
        }
    }

    /// <summary>
    /// Determines whether this instance has boost in inventory.
    /// </summary>
    /// <value><c>true</c> if this instance has boost in inventory; otherwise, <c>false</c>.</value>
    public bool hasBoostInInventory
    {
        get
        {
            ProtoBoost[] protoBoosts = getBoosts;
            if (protoBoosts != null)
            {
                foreach (ProtoBoost b in protoBoosts)
                {
                    // True as soon as any boost in the group has enough consumables to activate.
                    if (BoostManager.HasEnoughConsumablesToActivate(b))
                        return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Get an array of descriptions from inventory item protos, filling in the variables.
    /// </summary>
    /// <value>The get boost descriptions.</value>
    public string[] getBoostDescriptions
    {
        get
        {
            ProtoBoost[] protoBoosts = getBoosts;
            if (protoBoosts == null || protoBoosts.Length <= 0)
                return null;

            string[] descriptions = new string[protoBoosts.Length];
            for (int i = 0; i < protoBoosts.Length; ++i)
            {
                ProtoBoost b = protoBoosts[i];
                if (b == null || string.IsNullOrEmpty(b.consumableItemId))
                    continue;

                ProtoInventoryItem item = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(b.consumableItemId);
                if (item != null)
                {
                    descriptions[i] = item.GetItemDescription(null);
                }
            }
            return descriptions;
        }
    }

    /// <summary>
    /// Determine whether this instance has active boost.
    /// </summary>
    /// <returns><c>true</c> if this instance has active boost; otherwise, <c>false</c>.</returns>
    public bool hasActiveBoost
    {
        get
        {
            // Only the count is checked here; when several boosts are active, the getters below
            // use the first one.
            return BoostManager.GetActiveBoostsByGroupId(_boostGroupId).Count > 0;
        }
    }

    /// <summary>
    /// Get the active boost for this event.
    /// </summary>
    public Boost getActiveBoost
    {
        get
        {
            return BoostManager.GetActiveBoostsByGroupId(_boostGroupId).FirstOrDefault();
        }
    }

    /// <summary>
    /// Gets the active boost icon.
    /// </summary>
    /// <value>The get active boost icon.</value>
    public string getActiveBoostIcon
    {
        get
        {
            Boost b = getActiveBoost;
            return (b != null ? b.Data.icon : null);
        }
    }

    /// <summary>
    /// Gets the active boost percent.
    /// </summary>
    /// <value>The get active boost percent.</value>
    public int getActiveBoostPercent
    {
        get
        {
            Boost b = getActiveBoost;
            if (b != null && b.Data != null && b.Data.mods != null)
            {
                foreach (ProtoBoostModifier m in b.Data.mods)
                {
                    // Returns the first percentage modifier; boosts without one report 0.
                    if (m.type == ProtoBoostModifier.ModifierType.PERCENTAGE)
                        return m.amount;
                }
                
            }

            return 0;
        }
    }

    /// <summary>
    /// Gets the active boost time left text.
    /// </summary>
    /// <value>The get active boost time left text.</value>
    [Observe(ObserveFrequency.Second)]
    public string getActiveBoostTimeLeftText
    {
        get
        {
            string ret = "0s";
            Boost b = getActiveBoost;
            if (b != null)
            {
                // The remaining time is truncated to whole seconds and formatted with two units,
                // for example 3725 seconds shows as hours and minutes.
                ret = SVTime.SecondsAsFormattedString((int)b.GetRemainingDuration(), 2, "dhms%");

                // An empty formatted result falls back to "0s", so the view always shows a value.
                if (string.IsNullOrEmpty(ret))
                    ret = "0s";

                ret = ret.Trim();
            }
            return ret;
        }
    }

    /// <summary>
    /// Gets the event id.
    /// </summary>
    /// <value>The boost group id.</value>
    public string getEventId
    {
        get
        {
            return _boostGroupId;
        }
    }

	/// <summary>
	/// Executes the close.
	/// </summary>
	public virtual void OnCloseClick()
	{
    	        SVUIManager.Instance.CloseDialog(gameObject, false);
	}
	
	public void OnPushNotifPromptClick()
	{
	}		

    /// <summary>
    /// Inject additional data into payload used to create dynamic boost dialog.
    /// Then, close and create boost dialog.
    /// </summary>
    public virtual void OnPurchaseClick()
    {
        // Hook the purchase to the UI Manager
        string purchaseDialog = null;
        ProtoBoost[] boosts = getBoosts;
        if (boosts != null && boosts.Length > 0)
        {
            // The first boost that names a purchase dialog decides which dialog opens; if none
            // does, the generic BoostViewModel dialog is opened.
            ProtoBoost pb = boosts.FirstOrDefault(b => b != null && !string.IsNullOrEmpty(b.purchaseDialog));
            if (pb != null)
            {
                purchaseDialog = pb.purchaseDialog;
            }
        }

        ViewModelBase purchaseDialogVM = null;
        if (string.IsNullOrEmpty(purchaseDialog))
        {
            BoostViewModel dialog = SVUIManager.Instance.OpenCustomDialog<BoostViewModel>();
            if (dialog != null)
            {
                purchaseDialogVM = dialog.GetComponent<ViewModelBase>();
            }
        }
        else
        {
            GameObject dialogGo = SVUIManager.Instance.OpenDialogByName(purchaseDialog);
            if (dialogGo != null)
            {
                purchaseDialogVM = dialogGo.GetComponent<ViewModelBase>();
            }
        }

        if (purchaseDialogVM != null)
        {
            // The new dialog receives the same one-string argument this class's Initialize
            // expects, so it binds to the same boost group.
            purchaseDialogVM.Initialize(this, new object[] { _boostGroupId });
        }

        // This dialog closes only after the purchase dialog has been opened and initialized.
        OnCloseClick();
    }
}
