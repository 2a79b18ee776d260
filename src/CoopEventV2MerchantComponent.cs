/*
 * Runs the coop event's merchant and moves earned event points out of currency. Initialize binds
 * it to the manager's context and sets the tracking token, context id and event points inventory
 * key. When the currency inventory gains the event point item, that amount is removed from
 * currency. AddPoints then adds it to the event points inventory under the event id, reports the
 * new total through RaiseOnEventPointsAdded and requests a save. Offer points are scaled by the
 * current challenge's jackpot multiplier. SwitchMerchant reloads offers when the challenge theme
 * names a different merchant.
 */
using System.Collections.Generic;

public class CoopEventV2MerchantComponent : EventV2MerchantComponent
{
	/// <summary>
	/// Prefix for this merchant's tracking tokens, set in Initialize.
	/// </summary>
	private const string TRACK_TOKEN_BASE = "CoopEvent.";

	private CoopEventV2Manager.EventContext _context;

	protected override void Init ()
	{
		base.Init();
		TormeVexNotifications.ResourceChanged += HandleOnResourceChanged;
	}
	
	void OnDestroy()
	{
		TormeVexNotifications.ResourceChanged -= HandleOnResourceChanged;
	}

	public override void Initialize(EventTypeV2Context context)
	{
		_context = context as CoopEventV2Manager.EventContext;
		base.Initialize(context);

		TrackTokenBase = TRACK_TOKEN_BASE;
		ContextId = _context.ID;
		EventPointsKey = _context.EventPointsItemId;
	}
	
	public override string GetMerchantId()
	{
		if (_context != null)
		{
			// The merchant id combines the base prefix with the event ID; with no context it is
			// empty.
			return EVENT_MERCHANT_ID_PREFIX + _context.ID;
		}

		return string.Empty;
	}

	#region ZPlayer ResourceChanged Notification
	
	protected void HandleOnResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
	{
		if (inventoryName != InventoryHelper.Currency.GetName())
		{
			return;
		}
		var protoCoopData = _context.ProtoEventV2 as ProtoCoopEventV2;
		string eventPointItemId = protoCoopData.eventPointItemId;

		if (itemName == eventPointItemId)
		{
			// Only gains are moved; the removal below raises a negative change for the same item,
			// which this check ignores.
			if (delta > 0)
			{
				SVInventory inv = InventoryHelper.Currency;
				inv.Remove(itemName, delta, "Moving to EventPoints inventory",
					"eventPoint item id- " + eventPointItemId);
				AddPoints(delta);
			}
		}
	}
	
	#endregion
	
	public void AddPoints(int addedPoints)
	{
		SVPlayer player = SVPlayer.Instance;
		// Points are dropped if no player or no inventory exists for the event points key.
		SVInventory inv = player!=null? player.GetInventory(EventPointsKey):null; 
		if (inv == null)
		{
			return;
		}
		
		inv.Add(_eventID, addedPoints, "stats go here", false, "points added", true);
		// The total is read back after adding, so listeners get the new running count along with
		// the amount just added.
		int totalPoints = inv.GetCount(_eventID);
		RaiseOnEventPointsAdded(_eventID, totalPoints, addedPoints);
		SVGameManager.RequestSaveUserBlob();
	}

	/// <summary>
	/// Multiplies the points if the currentChallengeData has a jackpotMultiplier
	/// </summary>
	/// <returns>multiples points</returns>
	/// <param name="inputPoints">Points.</param>
	protected override float GetOfferPoints(float inputPoints)
    {
		float offerPoints = inputPoints;
		if(_context!=null&&_context.CurrentChallengeData!=null&&_context.CurrentChallengeData.jackpotMultiplier!=null)
		{
			// Example: 100 input points with a multiplier of 1.5 give 150; with no multiplier the
			// input is returned unchanged.
			offerPoints = inputPoints * _context.CurrentChallengeData.jackpotMultiplier.EvaluateOrDefault(1f);
		}

		return offerPoints;
    }
	
	public void SwitchMerchant(string newMerchantId)
	{
		// Passing the current id does nothing, so repeated challenge entries with the same theme
		// keep existing offers.
		if (merchantId != newMerchantId)
		{
			merchantId = newMerchantId;
			// The cached merchant data is cleared before GetMerchant so the new id's data is
			// loaded, and old offers are cleared before the refresh.
			_merchantData = null;
			GetMerchant(string.Empty);
			_merchantOffers.Clear();
			RefreshOffers();
		}
	}
	
	#region UserBlob Callbacks
	
	public override BlobSaveDictionary GetBlobDataToSave()
	{
		// Saves exactly what the base merchant saves.
		BlobSaveDictionary blobDict = base.GetBlobDataToSave();

		return blobDict;
	}

	public override void RestoreFromBlobData(Dictionary<string,object> membersAndValues)
	{
		base.RestoreFromBlobData(membersAndValues);
	}

	#endregion
}
