/*
 * View model for one treat in the buy-treats dialog, keyed by feed id. Most properties look the
 * item up in the database on every read, using the first purchase cost entry for cost icon and
 * amount. Resource changes refresh the owned quantity from Initialize until OnDestroy, and buying
 * runs the shared buy flow, then tracks the purchase, sprays one doober and requests a save.
 */
using System;
using System.Linq;
using UnityEngine;

public class CritterBuyTreatsCell : ViewModelBase
{
	[NonSerialized] public string feedId;
	[NonSerialized] public CritterBuyTreatsDialog dialog;
	public Transform dooberSpawnPoint;

	/// <summary>
	/// Cap on critters listed per treat; longer lists are cut to this many.
	/// </summary>
	public const int MAX_ATTRACTS_CRITTERS = 2;

	private ProtoCritter[] _cachedAttractsCritters;

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Requires a non-null string feed id; otherwise the cell stays unset and makes no
		// subscription.
		if ((models.Length < 1) || !(models[0] is String) || models[0] == null)
		{
			return;
		}

		feedId = models[0] as String;
		dialog = parent as CritterBuyTreatsDialog;

		TormeVexNotifications.ResourceChanged += OnResourceChanged;
	}

	protected override void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= OnResourceChanged;
	}

	public string Icon
	{
		get
		{
			var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(feedId);

			return itemData.icon;
		}
	}

	public int Quantity
	{
		get { return InventoryHelper.Currency.GetCount(feedId); }
	}

	public bool IsQuantityZero
	{
		get { return Quantity == 0; }
	}

	public ProtoCritter[] AttractsCritters
	{
		get
		{
			// Computed once and cached, so later changes to the feed's critters are not picked up;
			// three UI critters would be cut to the first two.
			if (_cachedAttractsCritters == null)
			{
				_cachedAttractsCritters = dialog.habitat.feeds[feedId].GetUICritters();

				if (_cachedAttractsCritters.Length > MAX_ATTRACTS_CRITTERS)
				{
					Array.Resize(ref _cachedAttractsCritters, MAX_ATTRACTS_CRITTERS);
				}
			}

			return _cachedAttractsCritters;
		}
	}

	public bool HasMaxCritters
	{
		// True only when the list was full or cut down to the cap.
		get { return AttractsCritters.Length == MAX_ATTRACTS_CRITTERS; }
	}

	public string CostIcon
	{
		get
		{
			var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(feedId);
			string costCurrId = itemData.purchaseCosts.First().Key;
			var costData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(costCurrId);

			return costData.icon;
		}
	}

	public int Cost
	{
		get
		{
			var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(feedId);
			int costAmount = itemData.purchaseCosts.First().Value;

			return costAmount;
		}
	}

	public string Name
	{
		get
		{
			var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(feedId);

			return itemData.GetItemName();
		}
	}

	public string TooltipDescriptionKey
	{
		get { return "Critter_Buy_Treats_Tooltip_Description_" + dialog.habitat.id + "_" + feedId; }
	}

	public int CountPhotos
	{
		get { return dialog.habitat.feeds[feedId].uiPhotos; }
	}

	public bool HasBonusPhotos
	{
		get { return CountPhotos > 0; }
	}

	public int WaitTime
	{
		get { return dialog.habitat.feeds[feedId].waitTime; }
	}

	/// <summary>
	/// Refreshes on any resource change, not only changes to this feed.
	/// </summary>
	private void OnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		NotifyPropertyChanged("Quantity");
		NotifyPropertyChanged("IsQuantityZero");
	}

    public void OnBuyClick()
    {
        var itemData = PelneVexDatabase.GetDataByTypeAndId<ProtoInventoryItem>(feedId);
        string costCurrId = itemData.purchaseCosts.First().Key;
        int costAmount = itemData.purchaseCosts.First().Value;

        InventoryHelper.BuyItemFlow(feedId, 1, costCurrId, costAmount, InventoryHelper.Currency, () =>
        {
            // Runs only as the buy flow's success callback.
            StatManager.Instance.TrackCount("game_actions", "critter_feed", "buy", feedId);
            
            Vector3 dooberPoint = dooberSpawnPoint.position;

			//This only controls how many itmes are visably flying in.  So, we should be able to set it to 1 to be faster, but keep the illusion of multiple items
            SVUIManager.Instance.SprayUIDoobersForResource(feedId, 1, 1, dooberPoint);

            SVGameManager.RequestSaveUserBlob();
        }, 
		"critter_feed");
    }
}
