using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Dravalin.MarketV2Entity;
using UnityEngine;

//======================================================================================================
// Model for the Social Boosts View
//======================================================================================================
public class SocialBoostsViewModel : ViewModelBase 
{	
	/// <summary>
	/// Number of boost slots shown; RefreshActiveBoosts pads the list with empty models up to this
	/// count, but never trims it when more boosts are active.
	/// </summary>
	public const int NUM_SLOTS = 5;
	
#region Setup & Init ==============================================================
 	public override void Initialize(ViewModelBase parent, params object[] models) 
 	{
		// Refresh runs before the event handlers are added below, so the first fill never races a
		// handler.
		base.Initialize(parent, models);		
		
		Refresh();
		
		BoostManager.OnBoostActivated += OnBoostActivated;
		BoostManager.OnBoostExpired += OnBoostExpired;

		AllianceMarketV2Manager.NewTrade += AllianceMarketV2Manager_NewTrade;
		
		TormeVexNotifications.ResourceChanged += OnResourceChanged;

		AllianceManager.CurrentAllianceChanged += OnAllianceChanged;
		
		// The view counts as locked when the level gate applies or the player has no club; the
		// stat event is tagged with that state.
		bool IsLocked = (LevelLocked || !InBeachClub);
		StatManager.Instance.TrackCount("hud_clicks", "social", "boost_ui", "view", (IsLocked ? "locked" : "unlocked"), 1);
	}

	/// <summary>
	/// Unsubscribes from every static event added in Initialize, so the static events no longer
	/// hold this object once it is destroyed.
	/// </summary>
	protected override void OnDestroy()
	{
		BoostManager.OnBoostActivated -= OnBoostActivated;
		BoostManager.OnBoostExpired -= OnBoostExpired;
		
		AllianceMarketV2Manager.NewTrade -= AllianceMarketV2Manager_NewTrade;
		
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
		AllianceManager.CurrentAllianceChanged -= OnAllianceChanged;
	}
#endregion
	
#region Update Items =============================================================
	void Start() 
	{
		// Passes null for both parent and models, so Initialize runs with no parent and receives a
		// null models array.
		Initialize(null, null);
	}
	
	public void Refresh()
	{
		RefreshActiveBoosts();
		RefreshBoostItems();
	}
	
	public void RefreshActiveBoosts()
	{
		// Let's try to keep the boosts from moving around too much
		UpdateListOfActiveBoosts<SocialBoostSlotModel>(ref _activeBoosts);

		// sort the boosts by time left
		ActiveBoosts.Sort(SortSlotByEndTime);

		// fill up the slots
		for (int i = ActiveBoosts.Count; i < NUM_SLOTS; ++i)
		{
			// Padding models carry no boost; SortSlotByEndTime places them after real boosts.
			ActiveBoosts.Add(new SocialBoostSlotModel());
		}
		NotifyPropertyChanged("ActiveBoosts");
	}

	/// <summary>Syncs a passed list of boost-slot-models with what's active in the
	/// game. It keeps boosts that are still valid in their same position. Ones that
	/// end are removed. New boosts are put in the empty slots.</summary>
	/// <param name="list">The list to update.</param>
	/// <returns>true if the list was changed.</returns>
	public static bool UpdateListOfActiveBoosts<T>(ref List<T> list)
		where T : SocialBoostSlotModel, new()
	{
		if (SocialBoostManager.Instance == null)
		{
			// Returns false with the list untouched, so a null list stays null and ActiveBoosts
			// can be null when the manager is missing.
			return false;
		}

		// Make sure list is instaniated.
		if (list == null)
		{
			list = new List<T>();
		}
		else
		{
			// remove the ones that are going away or aren't valid any more
			for (int index = list.Count - 1; index >= 0; --index)
			{
				// Walks backwards so RemoveAt does not shift entries still to be checked. A slot
				// with one second or less left is dropped now, a tick before its expiry event.
				if (!list[index].HasBoost || list[index].TimeLeft <= 1) // 1 second to go just removes it slightly early.
				{
					// Slot is empty.
					list.RemoveAt(index);
				}
			}
		}

		// add new boosts, don't duplicate ones that are already displaying.
		bool hadChanges = false;
		List<T> newModels = new List<T>();
		List<MarketV2EntityBoost> boostList = new List<MarketV2EntityBoost>(SocialBoostManager.Instance.GetActiveMarketBoosts());
		for (int loop = 0; loop < boostList.Count; ++loop)
		{
			MarketV2EntityBoost boost = boostList[loop];
			bool exists = false;
			for (int index = 0; index < list.Count; ++index)
			{
				// Matches on the parent market id, so a boost already shown is never added again
				// and keeps its slot.
				if (list[index].MarketItem.ParentItem.MarketId == boost.ParentItem.MarketId)
				{
					exists = true;
					break;
				}
			}

			// Add new models for missing boosts
			if (!exists)
			{
				// Create the new slot with the boost info.
				T newModel = new T();
				// New models are gathered in a separate list and appended after the scan, so the
				// scan over the list is never changed while it runs.
				newModel.InitializeBoost(boost);
				newModels.Add(newModel);

				hadChanges = true;
			}
		}

		// append all the new ones onto the list. Doing it this way means we don't
		// need to worry about the any slots being off when we're creating new ones.
		list.AddRange(newModels);

		return hadChanges;
	}

	/// <summary>
	/// Comparison for List.Sort: slots with a boost come first, empty or null slots last, and among
	/// boosts the one with less time left comes first.
	/// </summary>
	public static int SortSlotByEndTime(SocialBoostSlotModel a, SocialBoostSlotModel b)
	{
		bool aHasBoost = (a != null && a.HasBoost);
		bool bHasBoost = (b != null && b.HasBoost);

		// Two empty slots compare equal. List.Sort is not stable, so their order may change.
		if (!aHasBoost && !bHasBoost)
		{
			return 0;
		}

		if (aHasBoost && !bHasBoost)
		{
			return -1;
		}

		if (!aHasBoost && bHasBoost)
		{
			return 1;
		}

		// both are valid, the smaller the time left the better...
		return a.TimeLeft - b.TimeLeft;
	}
	
	public void RefreshBoostItems()
	{
		// reset the non-active ones...
		AllBoosts = new List<BoostConfig>();
		// Rebuilds the list from scratch each time; only social boost configs the player owns one
		// or more of are kept.
		foreach(BoostConfig boostConfig in DynamicBoostManager.Instance.GetAllBoostConfigsForGroup(ProtoBoostConfig.Group.SOCIAL_BOOST))
		{
			int count = InventoryHelper.Currency.GetCount(boostConfig.Data.item);

			if (count > 0)
			{
				AllBoosts.Add(boostConfig);
			}
		}
		
		NotifyPropertyChanged("AllBoosts");
		NotifyPropertyChanged("HasBoosts");
	}

	/// <summary>
	/// Handles changes to resources in the game. Specifically it watches for new Boost Items.
	/// </summary>
	/// <param name="inventoryName">Inventory name.</param>
	/// <param name="itemName">Item name.</param> 
	/// <param name="amount">Amount.</param>
	/// <param name="delta">Delta.</param>
	/// <param name="updateHud">If set to <c>true</c> update hud.</param>
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		// Reacts to any resource change, not only boost items, and rebuilds the whole owned list
		// each time.
		RefreshBoostItems();
	}
#endregion
	
#region Events Callbacks ========================================================
	private void OnBoostExpired(Boost boost)
	{
		RefreshActiveBoosts();
	}
	
	private void OnBoostActivated(Boost boost)
	{
		RefreshActiveBoosts();
	}

	private void AllianceMarketV2Manager_NewTrade(MarketV2EntityType type, MarketV2EntityBase entity)
	{
		RefreshActiveBoosts();
	}
	
	private void OnAllianceChanged()
	{
		// Only InBeachClub is re-raised; the active boosts are not refreshed when the club
		// changes.
		NotifyPropertyChanged("InBeachClub");
	}
#endregion
	
#region Button calls ============================================================

	public void GoToClub()
	{
		// Does nothing while visiting another island.
		if(!SVGameManager.VisitMode)
		{
			if (CommunityDialog.Instance != null)
			{
				CommunityDialog.Instance.Close();
			}
			
			GameObject beachClubGO = AllianceManager.GetBeachClubGO();
			if(beachClubGO != null)
			{
				// The club dialog opens only after the camera pan finishes.
				GameActionUtils.PanCameraUninterrupted(beachClubGO.transform.position, 50f, delegate()
				{
					AllianceManager.OpenManagerOrLockedDialog(false);
				});
			}
			else
			{
				string message = "SocialBoostsViewModel.GoToClub beach club game object is null?!";
				SVDebugLog.SplunkLog(message, string.Empty, string.Empty);
			}
		}
	}
#endregion

#region Data Members ============================================================
    private List<SocialBoostSlotModel> _activeBoosts;

	public List<SocialBoostSlotModel> ActiveBoosts
	{
		 get {  return _activeBoosts; }
	}

    public List<BoostConfig> AllBoosts { get; set; }
	
	public bool HasBoosts
	{
		get { return (AllBoosts != null && AllBoosts.Count > 0); }
	}
	
	public bool InBeachClub
	{
		get { return AllianceManager.InAlliance; }
	}
	
	public bool LevelLocked
	{
		// Throws if SocialBoostManager.Instance is null, and Initialize reads this property.
		get { return SocialBoostManager.Instance.IsLevelLocked(); }
	}

#endregion	
}
